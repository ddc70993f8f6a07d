/*
 * One row of the trades tape. The trades collection reuses instances, so each field is reassigned
 * when a row is created. HighPrice and LowPrice are meaningful only when IsAggregateItem is true.
 */
using WelteZa.Connectors.Common;

namespace WelteZa.Components.Trades;

public class TradeItem
{
    public long TradeNum { get; set; }

    public decimal Price { get; set; }

    public decimal Quantity { get; set; }

    public long EventTime { get; set; } = -1;

    public string OriginalQuantityString { get; set; } = string.Empty;

    public string FormattedQuantityString { get; set; } = string.Empty;

    public OrderSide OrderSide { get; set; }

    public double? Radius { get; set; }

    public bool IsAggregateItem { get; set; }

    public decimal HighPrice { get; set; }

    public decimal LowPrice { get; set; }
}
