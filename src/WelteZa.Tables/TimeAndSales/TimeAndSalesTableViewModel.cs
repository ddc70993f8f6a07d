/*
 * Keeps a list of trades for the current instrument, fed by the aggregated trades subscription and
 * emptied on each instrument change. Every tick passes through Dispatch before it touches Items.
 * One static TimeAndSalesSettings is shared by all tables and can be replaced through SetSettings.
 */
using WelteZa.Connectors.Common;
using WelteZa.Connectors.Manager.WPF;
using WelteZa.UI.Kit;

namespace WelteZa.Tables.TimeAndSales
{
    /// <summary>
    /// The trades of one instrument, the newest first. With IsAggTrade a trade at the same price
    /// and side as the newest is merged into it.
    /// </summary>
    public class TimeAndSalesTableViewModel : InstrumentViewModel
    {
        private static TimeAndSalesSettings settings = new TimeAndSalesSettings();

        private string dataGridSettings = string.Empty;
        private bool isAggTrade;

        public TimeAndSalesTableViewModel()
        {
            CreateConnectorState();
        }

        public ExObservableList<TimeAndSalesItem> Items { get; } = new ExObservableList<TimeAndSalesItem>();

        public string DataGridSettings
        {
            get => dataGridSettings;
            set => SetProperty(ref dataGridSettings, value);
        }

        public bool IsAggTrade
        {
            get => isAggTrade;
            set => SetProperty(ref isAggTrade, value);
        }

        public static void SetSettings(TimeAndSalesSettings timeAndSalesSettings)
        {
            settings = timeAndSalesSettings;
        }

        protected override void OnInstrumentChanged(IInstrumentKey instrumentKey)
        {
            // Drops the previous instrument's trades; like every change to Items, this goes
            // through Dispatch.
            Dispatch(Items.Clear);
        }

        protected override IDisposable Subscribe() => Consumer.SubscribeAggTrades(tick => Dispatch(() => AddTick(tick)));

        private void AddTick(ITick tick)
        {
            var item = new TimeAndSalesItem(DateTimeOffset.FromUnixTimeMilliseconds(tick.EventTime).LocalDateTime, tick.Price, tick.Quantity, tick.BuySell);
            // Merging looks only at the newest row. Example: the newest row is 100.5 Buy 2 and a
            // 100.5 Buy 3 tick arrives, giving one row of 5 with the new tick's time. A tick at
            // 100.6, or a Sell, is inserted as a new top row.
            if (IsAggTrade && Items.Count > 0 && Items[0].Price == item.Price && Items[0].Side == item.Side)
            {
                Items[0] = item with { Quantity = Items[0].Quantity + item.Quantity };
                return;
            }

            Items.Insert(0, item);
        }
    }

    public sealed record TimeAndSalesItem(DateTime Time, decimal Price, decimal Quantity, OrderSide Side);
}
