/*
 * Pairs the current access token with a Guid refresh token as a two-key MessagePack array.
 */
using MessagePack;

namespace License.Data.V1.Requests;

[MessagePackObject(keyAsPropertyName: false)]
public sealed record RefreshTokenRequest
{
    [Key(0)]
    public string AccessToken { get; init; } = string.Empty;

    [Key(1)]
    public Guid RefreshToken { get; init; }
}
