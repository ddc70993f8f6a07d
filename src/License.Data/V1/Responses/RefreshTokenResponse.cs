/*
 * Has the same layout as the refresh request: access token at key 0, refresh token at key 1.
 */
using MessagePack;

namespace License.Data.V1.Responses;

[MessagePackObject(keyAsPropertyName: false)]
public sealed record RefreshTokenResponse
{
    [Key(0)]
    public string AccessToken { get; init; } = string.Empty;

    [Key(1)]
    public Guid RefreshToken { get; init; }
}
