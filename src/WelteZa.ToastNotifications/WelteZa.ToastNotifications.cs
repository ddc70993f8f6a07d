/*
 * Turns messages from the connector message stream into localized toast notifications.
 * ToastNotificationsModule registers the language resources and a singleton
 * ToastNotificationsService, then resolves that service at startup; its constructor subscribes to
 * every message. For each message a level is derived from its code and inner exception, and the
 * type of its data object picks the text builder (exchange order, user order or connector) and the
 * toast category. Connector names come from connector settings and are cached per connection key.
 * Error toasts are moved to the important category, and the toast is shown through Dispatch.
 */
using Prism.Ioc;
using Prism.Modularity;
using WelteZa.Common.Services;
using WelteZa.Common.Settings;
using WelteZa.Connectors.Common;
using WelteZa.Connectors.Manager;
using WelteZa.Connectors.Manager.WPF;
using WelteZa.UI.Kit.Toasts;
using WelteZa.UI.Localization;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
namespace WelteZa.ToastNotifications
{
    /// <summary>
    /// Builds connector status texts prefixed with the bracketed connector name; both methods
    /// return null when no case matches, and the service then shows no toast.
    /// </summary>
    internal static class ConnectorExtensions
    {
        /// <summary>
        /// Compared with the message code; 401 is the HTTP Unauthorized status, and a match selects
        /// the invalid API keys text.
        /// </summary>
        private const int UnauthorizedCode = 401;
        /// <summary>
        /// Only the Connected and Disconnected states produce text; any other state returns null.
        /// </summary>
        internal static string CreateInformationMessage(this IMarketConnector connector, string connectorName)
        {
            string message = null;
            if (connector.State == CommonServiceState.Connected)
                message = $"[{connectorName}] {ToastNotificationsKeys.MessageConnectedKey.Localize()}";
            else if (connector.State == CommonServiceState.Disconnected)
                message = $"[{connectorName}] {ToastNotificationsKeys.MessageDisconnectedKey.Localize()}";
            return message;
        }
        /// <summary>
        /// Gives text only when the connector is not connected and the code is 401. Code 500 while
        /// disconnected returns null, and so does code 401 while connected.
        /// </summary>
        internal static string CreateWarningMessage(this IMarketConnector connector, string connectorName, long code)
        {
            string message = null;
            if (connector.State is not CommonServiceState.Connected && code == UnauthorizedCode)
                message = $"[{connectorName}] {ToastNotificationsKeys.InvalidApiKeysKey.Localize()}";
            return message;
        }
    }
}
namespace WelteZa.ToastNotifications
{
    internal static class MessageExtensions
    {
        /// <summary>
        /// Code 0 with no inner exception gives Info; a nonzero code with no inner exception gives
        /// Warning; any inner exception gives Error whatever the code. Success is never returned
        /// here; the service sets it for connected connectors.
        /// </summary>
        internal static ToastLevel GetLevel(this CommonServiceMessage message)
        {
            if (message.Code == 0 && message.InnerException == null)
                return ToastLevel.Info;
            else if (message.Code != 0 && message.InnerException == null)
                return ToastLevel.Warning;
            else
                return ToastLevel.Error;
        }
    }
}
namespace WelteZa.ToastNotifications
{
    using System;
    internal static class StringExtensions
    {
        /// <summary>
        /// A constant is needed because switch patterns only accept constants, and string.Empty is
        /// a field, not a constant.
        /// </summary>
        private const string EmptyString = "";
        /// <summary>
        /// Uppercases only the first character, using the current culture, and keeps the rest as it
        /// is, so "buy" becomes "Buy". An empty string returns empty and null throws.
        /// </summary>
        internal static string UpperFirstChar(this string input)
            => input switch
            {
                null => throw new ArgumentNullException(nameof(input)),
                EmptyString => string.Empty,
                _ => string.Concat(input[0].ToString().ToUpper(), input.AsSpan(1))
            };
    }
}
namespace WelteZa.ToastNotifications
{
    /// <summary>
    /// Formats a user order into toast text. The maps turn enum values into localization keys, and
    /// each order type has its own layout.
    /// </summary>
    internal static class UserOrderExtensions
    {
        /// <summary>
        /// These map lookups throw KeyNotFoundException for any side, status or type not listed.
        /// OrderStatusesMap has no entry for any status other than the seven shown.
        /// </summary>
        private static readonly Dictionary<OrderSide, ILocalizationKey> OrderSidesMap = new()
        {
            { OrderSide.Buy, ToastNotificationsKeys.BuyKey },
            { OrderSide.Sell, ToastNotificationsKeys.SellKey }
        };
        private static readonly Dictionary<OrderStatus, ILocalizationKey> OrderStatusesMap = new()
        {
            { OrderStatus.New, ToastNotificationsKeys.NewKey },
            { OrderStatus.PartiallyFilled, ToastNotificationsKeys.PartiallyFilledKey },
            { OrderStatus.Filled, ToastNotificationsKeys.FilledKey },
            { OrderStatus.Canceled, ToastNotificationsKeys.CanceledKey },
            { OrderStatus.Expired, ToastNotificationsKeys.ExpiredKey },
            { OrderStatus.Rejected, ToastNotificationsKeys.RejectedKey },
            { OrderStatus.Triggered, ToastNotificationsKeys.TriggeredKey }
        };
        private static readonly Dictionary<OrderType, ILocalizationKey> OrderTypesMap = new()
        {
            { OrderType.Limit, ToastNotificationsKeys.LimitKey },
            { OrderType.Market, ToastNotificationsKeys.MarketKey },
            { OrderType.StopMarket, ToastNotificationsKeys.StopMarketKey },
            { OrderType.StopLimit, ToastNotificationsKeys.StopLimitKey },
            { OrderType.TakeProfit, ToastNotificationsKeys.TakeProfitKey },
            { OrderType.StopLoss, ToastNotificationsKeys.StopLossKey }
        };
        /// <summary>
        /// Switches on the order type. A type outside the six handled cases leaves the builder
        /// empty, so an empty string comes back and the service shows no toast. The "\n" in most
        /// formats splits the toast into a header line and a detail line.
        /// </summary>
        public static string CreateToastMessage(this IUserOrder order, string connectorName)
        {
            var builder = new StringBuilder();
            switch (order.Type)
            {
                case OrderType.Limit:
                    // For a Limit order the price shown is the limit price. A partial fill shows
                    // executed over ordered quantity: price 100 with 5 of 10 executed gives a
                    // second line starting "@100" and showing "5/10". Filled shows only the
                    // executed quantity. Any other status shows the ordered quantity and the
                    // status label from the map.
                    if (order.Status == OrderStatus.PartiallyFilled)
                        builder
                            .AppendFormat("[{0}] {1} {2}\n@{3} {4} {5}/{6} {7} {8}",
                                connectorName,
                                OrderSidesMap[order.Side].Localize().UpperFirstChar(),
                                ToastNotificationsKeys.LimitKey.Localize(),
                                order.Price,
                                ToastNotificationsKeys.QuantityKey.Localize(),
                                order.ExecutedQuantity,
                                order.Quantity,
                                order.Key.InstrumentKey.SecurityKey.Symbol,
                                ToastNotificationsKeys.PartiallyFilledKey.Localize());
                    else if (order.Status == OrderStatus.Filled)
                        builder
                            .AppendFormat("[{0}] {1} {2}\n@{3} {4} {5} {6} {7}",
                                connectorName,
                                OrderSidesMap[order.Side].Localize().UpperFirstChar(),
                                ToastNotificationsKeys.LimitKey.Localize(),
                                order.Price,
                                ToastNotificationsKeys.QuantityKey.Localize(),
                                order.ExecutedQuantity,
                                order.Key.InstrumentKey.SecurityKey.Symbol,
                                ToastNotificationsKeys.FilledKey.Localize());
                    else
                        builder
                            .AppendFormat("[{0}] {1} {2}\n@{3} {4} {5} {6} {7}",
                                connectorName,
                                OrderSidesMap[order.Side].Localize().UpperFirstChar(),
                                ToastNotificationsKeys.LimitKey.Localize(),
                                order.Price,
                                ToastNotificationsKeys.QuantityKey.Localize(),
                                order.Quantity,
                                order.Key.InstrumentKey.SecurityKey.Symbol,
                                OrderStatusesMap[order.Status].Localize());
                    // Ends the Limit case. Each case must break before the next label.
                    break;
                case OrderType.Market:
                    // For Market orders the shown price is ExecutedPrice. The fallback branch has
                    // no "@" price, so statuses other than PartiallyFilled and Filled show no
                    // price at all.
                    if (order.Status == OrderStatus.PartiallyFilled)
                        builder
                            .AppendFormat("[{0}] {1} {2}\n@{3} {4} {5}/{6} {7} {8}",
                                connectorName,
                                OrderSidesMap[order.Side].Localize().UpperFirstChar(),
                                OrderTypesMap[order.Type].Localize(),
                                order.ExecutedPrice,
                                ToastNotificationsKeys.QuantityKey.Localize(),
                                order.ExecutedQuantity,
                                order.Quantity,
                                order.Key.InstrumentKey.SecurityKey.Symbol,
                                ToastNotificationsKeys.PartiallyFilledKey.Localize());
                    else if (order.Status == OrderStatus.Filled)
                        builder
                            .AppendFormat("[{0}] {1} {2}\n@{3} {4} {5} {6} {7}",
                                connectorName,
                                OrderSidesMap[order.Side].Localize().UpperFirstChar(),
                                OrderTypesMap[order.Type].Localize(),
                                order.ExecutedPrice,
                                ToastNotificationsKeys.QuantityKey.Localize(),
                                order.ExecutedQuantity,
                                order.Key.InstrumentKey.SecurityKey.Symbol,
                                ToastNotificationsKeys.FilledKey.Localize());
                    else
                        builder
                            .AppendFormat("[{0}] {1} {2}\n{3} {4} {5} {6}",
                                connectorName,
                                OrderSidesMap[order.Side].Localize().UpperFirstChar(),
                                OrderTypesMap[order.Type].Localize(),
                                ToastNotificationsKeys.QuantityKey.Localize(),
                                order.Quantity,
                                order.Key.InstrumentKey.SecurityKey.Symbol,
                                OrderStatusesMap[order.Status].Localize());
                    break;
                // Stop and trigger order types put the capitalized type label first and the side
                // second, the reverse of the Limit and Market layouts.
                case OrderType.StopMarket:
                    // Ends with the trigger label and the trigger price after "@", with the
                    // quantity and status in between.
                    builder
                        .AppendFormat("[{0}] {1} {2}\n{3} {4} {5} {6} {7} @{8}",
                            connectorName,
                            ToastNotificationsKeys.StopMarketKey.Localize().UpperFirstChar(),
                            OrderSidesMap[order.Side].Localize(),
                            ToastNotificationsKeys.QuantityKey.Localize(),
                            order.Quantity,
                            order.Key.InstrumentKey.SecurityKey.Symbol,
                            OrderStatusesMap[order.Status].Localize(),
                            ToastNotificationsKeys.TriggerKey.Localize(),
                            order.TriggerPrice);
                    break;
                case OrderType.StopLimit:
                    // Like StopMarket, but the second line also starts with the limit price after
                    // "@", so the placeholders run to {9}.
                    builder
                        .AppendFormat("[{0}] {1} {2}\n@{3} {4} {5} {6} {7} {8} @{9}",
                            connectorName,
                            ToastNotificationsKeys.StopLimitKey.Localize().UpperFirstChar(),
                            OrderSidesMap[order.Side].Localize(),
                            order.Price,
                            ToastNotificationsKeys.QuantityKey.Localize(),
                            order.Quantity,
                            order.Key.InstrumentKey.SecurityKey.Symbol,
                            OrderStatusesMap[order.Status].Localize(),
                            ToastNotificationsKeys.TriggerKey.Localize(),
                            order.TriggerPrice);
                    break;
                // TakeProfit and StopLoss share one single-line format with no quantity or order
                // price, only the trigger price.
                case OrderType.TakeProfit:
                case OrderType.StopLoss:
                    builder
                        .AppendFormat("[{0}] {1} {2} {3} {4} {5} @{6}",
                            connectorName,
                            OrderTypesMap[order.Type].Localize().UpperFirstChar(),
                            OrderSidesMap[order.Side].Localize(),
                            order.Key.InstrumentKey.SecurityKey.Symbol,
                            OrderStatusesMap[order.Status].Localize(),
                            ToastNotificationsKeys.TriggerKey.Localize(),
                            order.TriggerPrice);
                    break;
            }
            // Returns the joined text, or an empty string when no case matched.
            return builder.ToString();
        }
    }
}
namespace WelteZa.ToastNotifications
{
    using WelteZa.Connectors.Common;
    using WelteZa.UI.Kit.Toasts;
    using WelteZa.UI.Localization;
    /// <summary>
    /// Holds the localization keys used in the toast texts. Each key is created from its own field
    /// name, so renaming a field changes the string passed to LocalizationKey.Create.
    /// </summary>
    internal static class ToastNotificationsKeys
    {
        /// <summary>
        /// Registers the English and Russian resource dictionaries. The module calls it in
        /// RegisterTypes, before the service exists.
        /// </summary>
        public static void Init()
        {
            LanguageService.Current.Register("/WelteZa.ToastNotifications;component/Localization/ToastNotifications-Lang.en-US.xaml");
            LanguageService.Current.Register("/WelteZa.ToastNotifications;component/Localization/ToastNotifications-Lang.ru-RU.xaml");
        }
        #region info
        public static readonly ILocalizationKey MessageConnectedKey = LocalizationKey.Create(nameof(MessageConnectedKey));
        public static readonly ILocalizationKey MessageDisconnectedKey = LocalizationKey.Create(nameof(MessageDisconnectedKey));
        #endregion
        #region order sides
        public static readonly ILocalizationKey BuyKey = LocalizationKey.Create(nameof(BuyKey));
        public static readonly ILocalizationKey SellKey = LocalizationKey.Create(nameof(SellKey));
        #endregion
        #region order statuses
        /// <summary>
        /// These seven status keys are exactly the values of OrderStatusesMap.
        /// </summary>
        public static readonly ILocalizationKey NewKey = LocalizationKey.Create(nameof(NewKey));
        public static readonly ILocalizationKey PartiallyFilledKey = LocalizationKey.Create(nameof(PartiallyFilledKey));
        public static readonly ILocalizationKey FilledKey = LocalizationKey.Create(nameof(FilledKey));
        public static readonly ILocalizationKey CanceledKey = LocalizationKey.Create(nameof(CanceledKey));
        public static readonly ILocalizationKey RejectedKey = LocalizationKey.Create(nameof(RejectedKey));
        public static readonly ILocalizationKey ExpiredKey = LocalizationKey.Create(nameof(ExpiredKey));
        public static readonly ILocalizationKey TriggeredKey = LocalizationKey.Create(nameof(TriggeredKey));
        #endregion
        #region order types
        /// <summary>
        /// LimitKey is also used directly in the Limit branch instead of through OrderTypesMap.
        /// </summary>
        public static readonly ILocalizationKey LimitKey = LocalizationKey.Create(nameof(LimitKey));
        public static readonly ILocalizationKey MarketKey = LocalizationKey.Create(nameof(MarketKey));
        public static readonly ILocalizationKey StopMarketKey = LocalizationKey.Create(nameof(StopMarketKey));
        public static readonly ILocalizationKey StopLimitKey = LocalizationKey.Create(nameof(StopLimitKey));
        public static readonly ILocalizationKey TakeProfitKey = LocalizationKey.Create(nameof(TakeProfitKey));
        public static readonly ILocalizationKey StopLossKey = LocalizationKey.Create(nameof(StopLossKey));
        #endregion
        #region misc
        /// <summary>
        /// Used in the order formats, along with the invalid API keys warning.
        /// </summary>
        public static readonly ILocalizationKey QuantityKey = LocalizationKey.Create(nameof(QuantityKey));
        public static readonly ILocalizationKey TriggerKey = LocalizationKey.Create(nameof(TriggerKey));
        public static readonly ILocalizationKey InvalidApiKeysKey = LocalizationKey.Create(nameof(InvalidApiKeysKey));
        #endregion
    }
}
namespace WelteZa.ToastNotifications
{
    using WelteZa.Common.Services;
    using WelteZa.Common.Settings;
    using WelteZa.Connectors.Common;
    using WelteZa.Connectors.Manager;
    using WelteZa.Connectors.Manager.WPF;
    using WelteZa.UI.Kit.Toasts;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    /// <summary>
    /// Listens to all service messages and decides whether each one becomes a toast, with which
    /// text, level and category.
    /// </summary>
    internal class ToastNotificationsService : MarketViewModel
    {
        /// <summary>
        /// Settings storage that is searched for the connector settings matching a connection key.
        /// </summary>
        private readonly ConnectorSettingsStorage connectorSettingsStorage = CommonSettings.Default<ConnectorSettingsStorage>();
        /// <summary>
        /// Cache of connection key to settings. Only successful lookups are stored, so an unknown
        /// key is searched again on every message.
        /// </summary>
        private readonly Dictionary<IConnectionKey, IConnectorSettings> connectionsMap = new();
        private readonly IToastService toastService = ToastService.Instance;
        public ToastNotificationsService()
        {
            // Caps the toast service at seven toasts.
            this.toastService.SetMaxToastsNumber(7);
            // The subscription is attached to this object's disposal, so it ends when the view
            // model is disposed.
            this.AttachDispose(this.Consumer.SubscribeAllMessages(MessagesHandler));
        }
        private void MessagesHandler(CommonServiceMessage message)
        {
            string toastMessage = null;
            ToastCategory? toastCategory = null;
            // Computed before the data object is inspected; the connector branch may later replace
            // it with Success.
            ToastLevel level = message.GetLevel();
            // Checks exchange order, then user order, then connector. Any other data object leaves
            // the text null, so no toast follows.
            if (message.DataObject is IExchangeOrder exchangeOrder)
            {
                var connectorName = this.GetConnectorName(exchangeOrder.Instrument.ConnectionKey);
                // Exchange orders reuse the message's own text, prefixed with the connector name
                // and symbol.
                toastMessage = $"[{connectorName}] {exchangeOrder.Instrument.Symbol}: {message.Message}";
                toastCategory = ToastCategory.Orders;
            }
            else if (message.DataObject is IUserOrder userOrder)
            {
                var connectorName = this.GetConnectorName(userOrder.Key.ConnectionKey);
                // May return an empty string for unhandled order types, and the check below then
                // drops the toast.
                toastMessage = userOrder.CreateToastMessage(connectorName);
                toastCategory = ToastCategory.Orders;
            }
            else if (message.DataObject is IMarketConnector connector)
            {
                var connectorName = this.GetConnectorName(connector.Key);
                // Info or Success messages get status text and Warning or Error messages get the
                // 401 text. A connected connector with an Error message therefore gets null from
                // CreateWarningMessage and no toast.
                toastMessage = level switch
                {
                    ToastLevel.Success or ToastLevel.Info => connector.CreateInformationMessage(connectorName),
                    ToastLevel.Warning or ToastLevel.Error => connector.CreateWarningMessage(connectorName, message.Code),
                    _ => null
                };
                toastCategory = ToastCategory.Connectors;
                // Applied after the text is chosen, so a Connected message first handled as Info
                // is shown with the Success level.
                if (connector.State == CommonServiceState.Connected)
                    level = ToastLevel.Success;
            }
            // Both a non-empty text and a category are required; a category is set only in the
            // three branches above.
            if (!string.IsNullOrEmpty(toastMessage) && toastCategory != null)
            {
                // Error toasts from any source are moved to the Important category, overriding
                // Orders or Connectors.
                if (level == ToastLevel.Error)
                    toastCategory = ToastCategory.Important;
                // Show runs through Dispatch instead of directly in the subscription callback.
                this.Dispatch(() => this.toastService.Show(level, toastCategory.Value, toastMessage));
            }
        }
        /// <summary>
        /// Throws on a null key. It checks the cache first, then scans the settings sections and
        /// caches a match. With no match it returns an empty string, and the toast then starts with
        /// "[]".
        /// </summary>
        private string GetConnectorName(IConnectionKey key)
        {
            ArgumentNullException.ThrowIfNull(key, nameof(key));
            if (!this.connectionsMap.TryGetValue(key, out var connectorSettings))
            {
                connectorSettings = this.connectorSettingsStorage.GetSections<ConnectorSettings>().FirstOrDefault(x => x.ConnectionKey.Equals(key));
                if (connectorSettings != null)
                    this.connectionsMap.Add(key, connectorSettings);
            }
            return connectorSettings?.ConnectionName ?? string.Empty;
        }
    }
}
namespace WelteZa.ToastNotifications
{
    using Prism.Ioc;
    using Prism.Modularity;
    using System.Collections.ObjectModel;
    /// <summary>
    /// Prism module that sets up the toast service.
    /// </summary>
    [Module(ModuleName = nameof(ToastNotificationsModule))]
    public class ToastNotificationsModule : IModule
    {
        /// <summary>
        /// Describes the module for Prism's catalog, with no dependencies on other modules.
        /// </summary>
        public static ModuleInfo GetModuleInfo()
        {
            return new ModuleInfo()
            {
                ModuleName = nameof(ToastNotificationsModule),
                ModuleType = typeof(ToastNotificationsModule).AssemblyQualifiedName,
                DependsOn = new Collection<string>()
            };
        }
        /// <summary>
        /// Resolving the singleton here builds it at startup, and its constructor makes the message
        /// subscription.
        /// </summary>
        public void OnInitialized(IContainerProvider containerProvider)
        {
            containerProvider.Resolve<ToastNotificationsService>();
        }
        public void RegisterTypes(IContainerRegistry containerRegistry)
        {
            // Registers the language resources before anything localizes a key, then registers the
            // service as a singleton so only one subscription exists.
            ToastNotificationsKeys.Init();
            containerRegistry.RegisterSingleton<ToastNotificationsService>();
        }
    }
}
