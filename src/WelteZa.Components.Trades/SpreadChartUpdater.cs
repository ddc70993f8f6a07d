/*
 * Feeds order-book best prices into a spread chart collection. On each tick, once the track range
 * is ready, it copies the enable and scale settings onto the collection, appends a point and
 * invokes the subscribers with it.
 */
using System;
using WelteZa.Common;
using WelteZa.Connectors.Common;

namespace WelteZa.Components.Trades;

internal class SpreadChartUpdater : BaseUpdater
{
    private readonly DisposableAction<SpreadChartCollection> speadChartAction = new DisposableAction<SpreadChartCollection>();
    private readonly SpreadChartCollection chartCollection = new SpreadChartCollection();

    public void Update(IOrderBook orderBook)
    {
        // Runs even before IsReady, so a price pair is already waiting when the first ready tick
        // comes.
        chartCollection.UpdateBestPrices(orderBook);
    }

    public void AddTick()
    {
        if (IsReady)
        {
            UpdateSettings();

            chartCollection.AddTick();

            speadChartAction.Invoke(chartCollection);
        }
    }

    public IDisposable SubscribeUpdate(Action<SpreadChartCollection> action)
    {
        return speadChartAction.Attach(action);
    }

    private void UpdateSettings()
    {
        chartCollection.IsEnabled = Settings.EnableSpreadChart;
        chartCollection.Scale = Settings.ChartScale;
    }
}
