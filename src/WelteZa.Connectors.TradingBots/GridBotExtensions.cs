/*
 * Helpers that turn grid bot settings and instrument data into per-side values: order quantity,
 * the side of the opening order, signed price offsets built from tick counts, and a minimum step
 * that covers round-trip commission.
 */
using WelteZa.Connectors.Common;

namespace WelteZa.Connectors.TradingBots;

internal static class GridBotExtensions
{
    private const int IncrementCoerce = 5;

    /// <summary>
    /// A zero price returns zero before the security is read, and a zero commission falls back to
    /// the maker rate. Example: price 100, rate 0.001 and increment 0.01 give 100*0.002 + 0.01*5 =
    /// 0.25, then rounded to the price accuracy.
    /// </summary>
    internal static decimal GetMinStepIncrement(this IInstrumentKey key, decimal price, decimal commissionRate = decimal.Zero)
    {
        if (price == decimal.Zero) return decimal.Zero;
        var security = key.GetSecurity();
        var range = security.Price;
        var accuracy = range.Accuracy;
        var increment = range.Increment;
        commissionRate = commissionRate == decimal.Zero ? security.MakerCommissionRate : commissionRate;
        var roundTripRate = commissionRate * 2;
        return decimal.Round(price * roundTripRate + increment * IncrementCoerce, accuracy);
    }

    /// <summary>
    /// If the configured side has zero grid quantity, the opposite side is returned instead.
    /// </summary>
    internal static OrderSide GetInitOrderSide(this GridBotSettings source)
    {
        var quantity = source.InitOrderSide == OrderSide.Buy ? source.GridQuantityBuy : source.GridQuantitySell;
        return quantity == decimal.Zero ? source.InitOrderSide.Inverse() : source.InitOrderSide;
    }

    internal static decimal GetOrderQuantity(this GridBotSettings source, OrderSide side)
    {
        return side == OrderSide.Buy ? source.GridQuantityBuy : source.GridQuantitySell;
    }

    /// <summary>
    /// Buy offsets are negated so that adding them moves the price down. Step 3 with increment 0.5
    /// gives -1.5 for buy and +1.5 for sell.
    /// </summary>
    internal static decimal StepToIncrement(this GridBotSettings source, OrderSide side)
    {
        return side == OrderSide.Buy ? -source.InstrumentKey.StepToIncrement(source.GridStepBuy) : source.InstrumentKey.StepToIncrement(source.GridStepSell);
    }

    internal static decimal StepToIncrement(this IInstrumentKey source, int step)
    {
        return step * source.GetSecurity().Price.Increment;
    }
}
