/*
 * Asks to assign the license identified by LicenseId, authenticating with the access token string.
 */
using MessagePack;

namespace License.Data.V1.Requests;

[MessagePackObject(keyAsPropertyName: false)]
public sealed record AssignLicenseRequest
{
    [Key(0)]
    public string AccessToken { get; init; } = string.Empty;

    [Key(1)]
    public Guid LicenseId { get; init; }
}
