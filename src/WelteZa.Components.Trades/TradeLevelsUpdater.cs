/*
 * On each order-book update, once the track range is ready, copies decimal places and the volume
 * display settings into the level ladder. It then gives the ladder the current track range,
 * rebuilds it and invokes the subscribers with it. GridSize is passed straight through to the
 * ladder.
 */
using System;
using WelteZa.Common;
using WelteZa.Connectors.Common;

namespace WelteZa.Components.Trades;

internal class TradeLevelsUpdater : BaseUpdater
{
    private readonly DisposableAction<TradeLevelsCollection> levelsAction = new DisposableAction<TradeLevelsCollection>();
    private readonly TradeLevelsCollection levels = new TradeLevelsCollection();

    public int GridSize
    {
        get => levels.GridSize;
        set => levels.GridSize = value;
    }

    public void Update(IOrderBook orderBook)
    {
        if (IsReady)
        {
            UpdateSettings();

            // Assigned on every update because the range can be replaced through
            // BaseUpdater.TrackRange at any time.
            levels.TrackRange = TrackRange;

            levels.Update(orderBook);

            levelsAction.Invoke(levels);
        }
    }

    public IDisposable SubscribeUpdate(Action<TradeLevelsCollection> action)
    {
        return levelsAction.Attach(action);
    }

    private void UpdateSettings()
    {
        levels.DecimalPlaces = Settings.DecimalPlaces;
        levels.ShowCumulativeVolumes = Settings.ShowCumulativeVolumeIndicator;
        levels.CumulativeVolumePercent = Settings.CumulativeVolumePercent;
        levels.ShowTotalVolumes = Settings.ShowTotalQuantities;
    }
}
