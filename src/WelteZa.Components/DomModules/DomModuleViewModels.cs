using WelteZa.Common;
using WelteZa.Connectors.Common;

namespace WelteZa.Components.DomModules;

/// <summary>
/// Ax: the volume traded at each price.
/// </summary>
public class DomModuleAxViewModel : DomModuleViewModel
{
    protected override IDisposable Subscribe() => Consumer.SubscribeAggTrades(tick => Add(tick.Price, tick.Quantity));
}

/// <summary>
/// Ix: the imbalance of the trades at each price, bought volume less sold volume.
/// </summary>
public class DomModuleIxViewModel : DomModuleViewModel
{
    protected override IDisposable Subscribe()
        => Consumer.SubscribeAggTrades(tick => Add(tick.Price, tick.BuySell == OrderSide.Buy ? tick.Quantity : -tick.Quantity));
}

/// <summary>
/// AIx: the imbalance of the resting orders at each level of the book, bid volume less ask volume.
/// </summary>
public class DomModuleAIxViewModel : DomModuleViewModel
{
    protected override IDisposable Subscribe() => Consumer.SubscribeOrderBook(book =>
    {
        var aggregated = book.Aggregate(Multiplicator);
        Replace(aggregated.Bids.Levels.Select(x => KeyValuePair.Create(x.Price, x.Volume))
            .Concat(aggregated.Asks.Levels.Select(x => KeyValuePair.Create(x.Price, -x.Volume))));
    });
}

/// <summary>
/// Tx: the number of trades at each price.
/// </summary>
public class DomModuleTxViewModel : DomModuleViewModel
{
    protected override IDisposable Subscribe() => Consumer.SubscribeAggTrades(tick => Add(tick.Price, 1));
}
