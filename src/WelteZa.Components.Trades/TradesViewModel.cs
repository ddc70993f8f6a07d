/*
 * Connects the instrument's data feed to three updaters: trade items, trade levels and the spread
 * chart. Aggregated trades go to the items updater and add a tick to the spread chart. Order books
 * are aggregated by Multiplicator and passed on only once the track range is calculated.
 * Calculated track range changes refresh the items and notify subscribers. SetSettings hands the
 * same TradesSettings section to all three updaters.
 */
using System;
using WelteZa.Common;
using WelteZa.Common.Settings;
using WelteZa.Connectors.Common;
using WelteZa.Connectors.Manager.WPF;

namespace WelteZa.Components.Trades
{
    public class TradesViewModel : InstrumentViewModel, IHasSettings
    {
        private readonly TradeItemsUpdater tradeItemsUpdater = new TradeItemsUpdater();
        private readonly TradeLevelsUpdater tradeLevelsUpdater = new TradeLevelsUpdater();
        private readonly SpreadChartUpdater spreadChartUpdater = new SpreadChartUpdater();

        /// <summary>
        /// Subscribers receive the mid price and price range of each aggregated order book, but
        /// only while the track range is calculated.
        /// </summary>
        private readonly DisposableAction<decimal, InclusiveRange> midlineChangeAction
            = new DisposableAction<decimal, InclusiveRange>();

        private readonly DisposableAction trackRangeChangeAction = new DisposableAction();
        /// <summary>
        /// Read on every order book, so a new value applies from the next book; it raises no change
        /// notification.
        /// </summary>
        private int multiplicator = 1;
        private ITrackRange trackRange;
        private IDisposable trackRangeSubscription;
        /// <summary>
        /// Starts from the shared text drawer's font size; setting it here does not change the
        /// drawer.
        /// </summary>
        private double fontSize = ExTradesDrawers.TextDrawer.FontSize;
        private bool showMidline = true;

        #region properties

        public ITrackRange TrackRange
        {
            get { return trackRange; }
            set
            {
                // The previous range's subscription is disposed before subscribing to the new one,
                // so TrackRangeHandler listens only to the current range. The same range is then
                // passed to all three updaters.
                SetProperty(ref trackRange, value);

                trackRangeSubscription?.Dispose();
                AttachDispose(trackRangeSubscription = trackRange.Changed(TrackRangeHandler));

                tradeItemsUpdater.TrackRange = value;
                tradeLevelsUpdater.TrackRange = value;
                spreadChartUpdater.TrackRange = value;
            }
        }

        public int Multiplicator
        {
            get { return multiplicator; }
            set { multiplicator = value; }
        }

        public bool ShowMidline
        {
            get { return showMidline; }
            set { showMidline = value; }
        }

        public double FontSize
        {
            get { return fontSize; }
            set { SetProperty(ref fontSize, value); }
        }

        /// <summary>
        /// Stored only in the levels updater; this view model keeps no copy.
        /// </summary>
        public int GridSize
        {
            get { return tradeLevelsUpdater.GridSize; }
            set { tradeLevelsUpdater.GridSize = value; }
        }

        internal TradeItemsUpdater TradeItemsUpdater => tradeItemsUpdater;

        internal TradeLevelsUpdater TradeLevelsUpdater => tradeLevelsUpdater;

        internal SpreadChartUpdater SpreadChartUpdater => spreadChartUpdater;

        #endregion

        public void SetSettings(CommonSettings section)
        {
            var settings = section.GetOrCreate<TradesSettings>();
            tradeItemsUpdater.SetSettings(settings);
            tradeLevelsUpdater.SetSettings(settings);
            spreadChartUpdater.SetSettings(settings);
        }


        public IDisposable SubscribeMidlineChange(Action<decimal, InclusiveRange> action)
        {
            return midlineChangeAction.Attach(action);
        }

        public IDisposable SubscribeTrackRangeChange(Action action)
        {
            return trackRangeChangeAction.Attach(action);
        }

        /// <summary>
        /// Combines the trade and order book subscriptions into one token, so disposing it ends
        /// both.
        /// </summary>
        protected override IDisposable Subscribe()
        {
            return new DisposableToken(false)
                .Attach(Consumer.SubscribeAggTrades(AggTradesHandler))
                .Attach(Consumer.SubscribeOrderBook(OrderBookHandler));
        }

        private void AggTradesHandler(ITick tick)
        {
            // The items update runs on the calling thread, while the spread chart tick goes
            // through Dispatch.
            tradeItemsUpdater.Update(tick);

            Dispatch(() => spreadChartUpdater.AddTick());
        }

        private void OrderBookHandler(IOrderBook orderBook)
        {
            // Aggregation happens before the range check, so books that arrive before the track
            // range is calculated are still aggregated, then dropped.
            var aggOrderBook = orderBook.Aggregate(Multiplicator);

            if(trackRange?.IsCalculated ?? false)
            {
                // Midline subscribers are told first, then items are updated with false, unlike
                // the true passed on a range change, and then levels.
                Dispatch(() =>
                {
                    midlineChangeAction.Invoke(aggOrderBook.MidPrice, aggOrderBook.PriceRange);
                    tradeItemsUpdater.Update(false);
                    tradeLevelsUpdater.Update(aggOrderBook);
                });

                // Unlike the calls above, this runs directly on the calling thread rather than
                // through Dispatch.
                spreadChartUpdater.Update(aggOrderBook);
            }
        }

        private void TrackRangeHandler()
        {
            // Range changes are ignored until the range is calculated, matching the check on order
            // books.
            if(trackRange?.IsCalculated ?? false)
            {
                Dispatch(() =>
                {
                    tradeItemsUpdater.Update(true);
                    trackRangeChangeAction.Invoke();
                });
            }
        }
    }
}
