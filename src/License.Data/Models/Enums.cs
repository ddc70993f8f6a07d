/*
 * Declares four license data enums, none of which defines a named member.
 */
namespace License.Data.Models
{
    public enum ProductType
    {
    }

    public enum ClientLicenseStatus
    {
    }

    public enum Period
    {
    }

    public enum Currency
    {
    }
}
