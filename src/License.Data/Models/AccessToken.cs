/*
 * Wraps a token string in an immutable record with value-based equality.
 */
namespace License.Data.Models
{
    public record AccessToken(string Token);
}
