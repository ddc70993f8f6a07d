/*
 * Carries a license's identity, product, status, permissions and dates in MessagePack form,
 * serialized as an array whose slots follow the integer Key attributes.
 */
using MessagePack;

namespace License.Data.Models
{
    [MessagePackObject(keyAsPropertyName: false)]
    public class LicenseInfoModel
    {
        /// <summary>
        /// Key numbers fix array positions on the wire, so renumbering or reusing one breaks
        /// existing payloads.
        /// </summary>
        [Key(0)]
        public Guid Id { get; set; }

        [Key(1)]
        public int Version { get; set; }

        [Key(2)]
        public string Name { get; set; } = string.Empty;

        [Key(3)]
        public ProductType Product { get; set; }

        [Key(4)]
        public ClientLicenseStatus Status { get; set; }

        /// <summary>
        /// Nullable, so readers must handle both a missing list and an empty one.
        /// </summary>
        [Key(5)]
        public IEnumerable<Guid>? Permissions { get; set; }

        [Key(6)]
        public DateTime CreatedDate { get; set; }

        [Key(7)]
        public DateTime? ExpireDate { get; set; }

        [Key(8)]
        public bool CanAssign { get; set; }
    }
}
