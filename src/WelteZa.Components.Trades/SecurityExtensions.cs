/*
 * Reads the scale byte from the decimal bits of the quantity increment, so 0.001 gives 3.
 */
using System;
using WelteZa.Connectors.Common;

namespace WelteZa.Components.Trades;

internal static class SecurityExtensions
{
    public static int GetMaxDecimalDigits(this ISecurity security) =>
        BitConverter.GetBytes(decimal.GetBits(security.Quantity.Increment)[3])[2];
}
