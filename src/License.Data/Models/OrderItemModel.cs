/*
 * Describes one order line: product, license links, billing period, price and quantity, with no
 * MessagePack attributes.
 */
namespace License.Data.Models;

public class OrderItemModel
{
    public Guid Id { get; set; }

    public ProductType Product { get; set; }
    public Guid LicenseId { get; set; }
    /// <summary>
    /// Nullable, so an item may have no client license linked.
    /// </summary>
    public Guid? ClientLicenseId { get; set; }
    public Period Period { get; set; }
    
    
    public decimal Amount { get; set; }
    public Currency Currency { get; set; }

    public int Quantity { get; set; }
    public string Name { get; set; } = string.Empty;
}
