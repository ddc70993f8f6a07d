using WelteZa.Common;
using WelteZa.Connectors.Common;
using WelteZa.Connectors.Manager;
using WelteZa.UI.Kit;

namespace WelteZa.Tables
{
    /// <summary>
    /// Base of the account tables: one row per key, replaced as the connectors report changes;
    /// Items holds the rows that IsShown lets through, in the order they first came.
    /// </summary>
    public abstract class TableViewModel<TKey, TItem> : ExNotifyBase
        where TKey : notnull
        where TItem : class
    {
        private readonly Dictionary<TKey, TItem> rows = new Dictionary<TKey, TItem>();
        private string dataGridSettings = string.Empty;

        public ExObservableList<TItem> Items { get; } = new ExObservableList<TItem>();

        /// <summary>
        /// The grid's column layout, saved with the tab.
        /// </summary>
        public string DataGridSettings
        {
            get => dataGridSettings;
            set => SetProperty(ref dataGridSettings, value);
        }

        /// <summary>
        /// The handler runs for each connector's reports; the subscriptions go with the table.
        /// </summary>
        protected void SubscribeConnectors(Func<IMarketConnector, IEnumerable<IDisposable>> subscribe)
        {
            foreach (var connector in ConnectorsManager.Connectors)
            {
                foreach (var subscription in subscribe(connector))
                {
                    AttachDispose(subscription);
                }
            }
        }

        /// <summary>
        /// The orders of each of the connector's instruments: those there are, then each change.
        /// </summary>
        protected static IEnumerable<IDisposable> SubscribeOrders(IMarketConnector connector, Action<IUserOrder> handler)
        {
            foreach (var security in connector.Securities)
            {
                var orders = connector.GetUserOrders(security.Key);
                var subscription = orders.Changed(handler);
                orders.Orders.ForEach(handler);
                yield return subscription;
            }
        }

        protected void Put(TKey key, TItem item) => Dispatch(() =>
        {
            var index = rows.TryGetValue(key, out var old) ? Items.IndexOf(old) : -1;
            rows[key] = item;
            if (!IsShown(item))
            {
                if (index >= 0)
                {
                    Items.RemoveAt(index);
                }
            }
            else if (index >= 0)
            {
                Items[index] = item;
            }
            else
            {
                Items.Add(item);
            }
        });

        /// <summary>
        /// Shows the rows again after the filter changed.
        /// </summary>
        protected void Refresh() => Dispatch(() =>
        {
            Items.Clear();
            rows.Values.Where(IsShown).ForEach(Items.Add);
        });

        protected virtual bool IsShown(TItem item) => true;
    }
}
