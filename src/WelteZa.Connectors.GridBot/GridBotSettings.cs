/*
 * Plain settings record for one grid bot: the start order, commission, grid size and step, and the
 * stop price band, keyed by an Id that can be set only once.
 */
using WelteZa.Connectors.Common;

namespace WelteZa.Connectors.GridBot;

internal class GridBotSettings
{
    private long id;

    internal GridBotSettings()
    {
    }

    internal long Id
    {
        get => id;
        set
        {
            // Zero means unset, so any assignment while the field is zero succeeds, and any later
            // assignment throws once a nonzero value is stored.
            if (id != 0) throw new NotSupportedException($"'{nameof(Id)}' is already set");
            id = value;
        }
    }

    internal int DisplayIndex { get; set; }

    internal string Name { get; set; } = null!;

    internal IInstrumentKey InstrumentKey { get; set; } = null!;

    internal bool InitPriceIsMarket { get; set; }

    internal decimal InitPrice { get; set; }

    internal decimal InitQuantity { get; set; }

    internal OrderSide InitOrderSide { get; set; } = OrderSide.Buy;

    internal decimal Commission { get; set; }

    internal decimal GridQuantity { get; set; }

    internal decimal GridStep { get; set; }

    internal decimal HighestStopPrice { get; set; }

    internal decimal LowestStopPrice { get; set; }
}
