/*
 * Checks the MessagePack layout of license data. Requests and responses serialize as arrays by
 * position, so types with the same layout read each other's bytes, and null and empty permission
 * lists stay distinct.
 */
using License.Data.Models;
using License.Data.V1.Requests;
using License.Data.V1.Responses;
using MessagePack;

namespace WelteZa.Tests;

public class LicenseDataTests
{
    [Fact]
    public void RequestAndResponseAreArraysReadBackEqual()
    {
        var request = new RefreshTokenRequest { AccessToken = "token", RefreshToken = Guid.NewGuid() };
        var bytes = MessagePackSerializer.Serialize(request);

        // Fixed keys make a two-element array: [AccessToken, RefreshToken].
        var raw = MessagePackSerializer.Deserialize<object[]>(bytes);
        Assert.Equal(2, raw.Length);
        Assert.Equal("token", raw[0]);
        Assert.Equal(request, MessagePackSerializer.Deserialize<RefreshTokenRequest>(bytes));

        // The assign response has the same layout, so one reads as the other.
        var response = new AssignLicenseResponse { AccessToken = "a", RefreshToken = Guid.NewGuid() };
        var read = MessagePackSerializer.Deserialize<RefreshTokenResponse>(MessagePackSerializer.Serialize(response));
        Assert.Equal(response.AccessToken, read.AccessToken);
        Assert.Equal(response.RefreshToken, read.RefreshToken);
    }

    [Fact]
    public void LicenseInfoKeepsNullAndEmptyPermissionsApart()
    {
        var info = new LicenseInfoModel { Id = Guid.NewGuid(), Name = "n", ExpireDate = null, Permissions = null };
        var bytes = MessagePackSerializer.Serialize(info);
        // Nine positions are written even though ExpireDate and Permissions are null.
        Assert.Equal(9, MessagePackSerializer.Deserialize<object[]>(bytes).Length);

        var read = MessagePackSerializer.Deserialize<LicenseInfoModel>(bytes);
        Assert.Null(read.Permissions);
        Assert.Null(read.ExpireDate);
        Assert.Equal(info.Id, read.Id);

        info.Permissions = Array.Empty<Guid>();
        read = MessagePackSerializer.Deserialize<LicenseInfoModel>(MessagePackSerializer.Serialize(info));
        // An empty array is written as an empty array, so it reads back as empty rather than null.
        Assert.NotNull(read.Permissions);
        Assert.Empty(read.Permissions!);
    }
}
