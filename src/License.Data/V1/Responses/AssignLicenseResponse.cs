/*
 * Returns an access token and Guid refresh token, encoded as a two-element MessagePack array.
 */
using MessagePack;

namespace License.Data.V1.Responses;

[MessagePackObject(keyAsPropertyName: false)]
public sealed record AssignLicenseResponse
{
    [Key(0)]
    public string AccessToken { get; init; } = string.Empty;

    [Key(1)]
    public Guid RefreshToken { get; init; }
}
