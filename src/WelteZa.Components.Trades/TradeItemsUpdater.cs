using System;
using WelteZa.Common;
using WelteZa.Common.Settings;
using WelteZa.Connectors.Common;

namespace WelteZa.Components.Trades;

/// <summary>
/// Buffers incoming ticks and applies them to the trade list in one batch on Update, then notifies
/// subscribers.
/// </summary>
internal class TradeItemsUpdater : BaseUpdater
{
    private readonly DisposableAction<TradeItemsCollection> tradesAction = new DisposableAction<TradeItemsCollection>();
    private readonly TradeItemsCollection trades = new TradeItemsCollection();
    private readonly SafeList<TradeItem> updateBuffer = new SafeList<TradeItem>();

    private IDisposable settingsHandler;
    private bool isSettingsChanged;

    public override void SetSettings(TradesSettings settings)
    {
        // The handler on the previous settings object is detached, so old settings no longer push
        // changes into this list; the new settings are in effect at once.
        settingsHandler?.Dispose();

        base.SetSettings(settings);

        trades.GetRadius = settings.GetRadius;
        settingsHandler = settings.AddChangedHandler(SettingsHandler);
        SettingsHandler(settings);
    }

    public void Update(bool force)
    {
        // Runs only when forced, after a settings change, or when buffered ticks are waiting.
        if (IsReady
            && (force || isSettingsChanged || updateBuffer.Count > 0))
        {
            isSettingsChanged = false;
            trades.LevelStep = TrackRange.Step;

            // Only the ticks walked here leave the buffer; one that arrives meanwhile waits for the
            // next flush.
            updateBuffer.ForEach(x => { updateBuffer.Remove(x); trades.Update(x); });

            tradesAction.Invoke(trades);
        }
    }

    /// <summary>
    /// The item is built with the settings in force when the tick arrives. Merging happens later,
    /// when the buffer is flushed.
    /// </summary>
    public void Update(ITick tick)
    {
        updateBuffer.Add(trades.CreateNewItem(tick));
    }

    public IDisposable SubscribeUpdate(Action<TradeItemsCollection> action)
    {
        return tradesAction.Attach(action);
    }

    /// <summary>
    /// Reads from the stored Settings rather than the argument. It marks the list dirty, so the
    /// next Update notifies even with no new ticks.
    /// </summary>
    private void SettingsHandler(CommonSettings settings)
    {
        trades.UseSegregation = Settings.UseSegregation;
        trades.DecimalPlaces = Settings.DecimalPlaces;
        trades.ShowConnectorLine = Settings.ShowConnectorLine;
        trades.ShowAggregatedTrades = Settings.ShowAgregateQuantities;

        trades.UpdateTradesRadiuses();

        isSettingsChanged = true;
    }
}
