/*
 * Backs a table of trading bots. TradingBotsTableViewModel keeps one TradingBotsViewModel row per
 * settings object from TradingBotsManager, adding and removing rows as the manager raises Added
 * and Removed, and passes two stop-behaviour flags through to the manager. Each row is bound to
 * its settings in SetSettings: it listens for statistic changes, obtains its commands from
 * ExCommandsFactory keyed by the settings, and follows the connector's state. InvalidateCommands
 * makes starting and editing exclude each other.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Linq;
using WelteZa.Common;
using WelteZa.Connectors.Common;
using WelteZa.UI.Localization;
using WelteZa.UI.Kit;
using WelteZa.Common.Services;

namespace WelteZa.Connectors.TradingBots
{
    public class TradingBotsTableViewModel : ExNotifyBase
    {
        /// <summary>
        /// Initializes the localization keys once, before the first table is created.
        /// </summary>
        static TradingBotsTableViewModel()
        {
            LocalizationKeys.Init();
        }

        readonly ObservableCollection<TradingBotsViewModel> items = new ObservableCollection<TradingBotsViewModel>();
        readonly SettingsNewCommand settingsNewCommand = new SettingsNewCommand();
        bool cancelOrdersOnStop;
        bool closePositionOnStop;

        public TradingBotsTableViewModel()
        {
            // The flags are read from the manager at construction, and each setter below writes
            // its new value back.
            this.cancelOrdersOnStop = TradingBotsManager.CancelOrdersOnStop;
            this.closePositionOnStop = TradingBotsManager.ClosePositionOnStop;

            TradingBotsManager.Added += TradingBotSettingsAdded;
            TradingBotsManager.Removed += TradingBotSettingsRemoved;

            foreach (var value in TradingBotsManager.GetItems())
            {
                items.Add(CreateViewModel(value));
            }
        }

        public ICommand SettingsNewCommand => settingsNewCommand;

        public IEnumerable<TradingBotsViewModel> Items => items;

        public bool CancelOrdersOnStop
        {
            get => cancelOrdersOnStop;
            set => SetProperty(ref cancelOrdersOnStop, value, () => TradingBotsManager.CancelOrdersOnStop = cancelOrdersOnStop, nameof(CancelOrdersOnStop));
        }

        public bool ClosePositionOnStop
        {
            get => closePositionOnStop;
            set => SetProperty(ref closePositionOnStop, value, () => TradingBotsManager.ClosePositionOnStop = closePositionOnStop, nameof(ClosePositionOnStop));
        }

        /// <summary>
        /// Detaches from the manager's static events. Otherwise those events would keep this table
        /// and its handlers reachable.
        /// </summary>
        public override void Dispose()
        {
            TradingBotsManager.Added -= TradingBotSettingsAdded;
            TradingBotsManager.Removed -= TradingBotSettingsRemoved;
            base.Dispose();
        }

        void TradingBotSettingsAdded(TradingBotSettings settings)
        {
            items.Add(CreateViewModel(settings));
        }

        void TradingBotSettingsRemoved(TradingBotSettings settings)
        {
            // Rows are matched to settings with ==. First throws InvalidOperationException if no
            // row matches. The row is disposed before removal to release its connector
            // subscription.
            var item = Items.First(x => x.Settings == settings);
            item.Dispose();
            items.Remove(item);
        }

        TradingBotsViewModel CreateViewModel(TradingBotSettings settings)
        {
            var item = new TradingBotsViewModel();
            item.SetSettings(settings);
            return item;
        }
    }

    public class TradingBotsViewModel : ExNotifyBase
    {
        StartStopCommand botStartStopCommand;
        SettingsRemoveCommand botSettingsRemoveCommand;
        SettingsShowCommand botSettingsShowCommand;
        SettingsCopyCommand botSettingsCopyCommand;
        TradingBotSettings settings;
        TradingBotStatistic statistic;
        string botType;
        string name;
        CommonServiceState state;
        long? lastStartTime;
        decimal totalVolume;
        decimal totalPnl;
        decimal botPosition;
        decimal commission;
        long turnover;
        int dealsCount;
        IDisposable token;

        public ICommand BotStartStopCommand => botStartStopCommand;
        public ICommand BotSettingsRemoveCommand => botSettingsRemoveCommand;
        public ICommand BotSettingsShowCommand => botSettingsShowCommand;
        public ICommand BotSettingsCopyCommand => botSettingsCopyCommand;
        /// <summary>
        /// Can be set only in an object initializer. CreateViewModel does not set it, so rows
        /// created there leave it null.
        /// </summary>
        public ICommand BotStatisticShowCommand { get; init; }

        public string BotType => botType;

        public string Name
        {
            get => name;
            private set => SetProperty(ref name, value, nameof(Name));
        }
        public CommonServiceState State
        {
            get => state;
            set => SetProperty(ref state, value, nameof(State));
        }
        public long? LastStartTime
        {
            get => lastStartTime;
            set => SetProperty(ref lastStartTime, value, nameof(LastStartTime));
        }
        public decimal TotalVolume
        {
            get => totalVolume;
            private set => SetProperty(ref totalVolume, value, nameof(TotalVolume));
        }
        public decimal TotalPnl
        {
            get => totalPnl;
            private set => SetProperty(ref totalPnl, value, nameof(TotalPnl));
        }
        public decimal BotPosition
        {
            get => botPosition;
            private set => SetProperty(ref botPosition, value, nameof(BotPosition));
        }
        public decimal Commission
        {
            get => commission;
            private set => SetProperty(ref commission, value, nameof(Commission));
        }
        public long Turnover
        {
            get => turnover;
            private set => SetProperty(ref turnover, value, nameof(Turnover));
        }
        public int DealsCount
        {
            get => dealsCount;
            private set => SetProperty(ref dealsCount, value, nameof(DealsCount));
        }

        internal TradingBotSettings Settings => settings;

        public override void Dispose()
        {
            token?.Dispose();
            base.Dispose();
        }

        /// <summary>
        /// Binds this row to one settings object. It listens for statistic changes, takes the four
        /// commands from ExCommandsFactory keyed by the settings, and follows connector state.
        /// </summary>
        internal void SetSettings(TradingBotSettings settings)
        {
            this.settings = settings;
            botType = settings.BotType.ToString();
            statistic = settings.Statistic;
            statistic.Changed(StatisticChanged);

            // The start/stop and show commands receive InvalidateCommands as their state callback.
            // A change in running or editing state then re-evaluates which commands are enabled.
            botStartStopCommand = ExCommandsFactory.Get<StartStopCommand>(settings).SetSettings(settings).SetInvalidateState(InvalidateCommands);
            botSettingsRemoveCommand = ExCommandsFactory.Get<SettingsRemoveCommand>(settings).SetSettings(settings);
            botSettingsShowCommand = ExCommandsFactory.Get<SettingsShowCommand>(settings).SetSettings(settings).SetInvalidateState(InvalidateCommands);
            botSettingsCopyCommand = ExCommandsFactory.Get<SettingsCopyCommand>(settings).SetSettings(settings);

            token?.Dispose();
            // There is no state subscription when the instrument has no connector. In that case
            // State keeps its default; otherwise the row starts with the connector's current state.
            var connector = settings.InstrumentKey.GetConnector();
            token = connector?.SubscribeState(ConnectorStateChanged);
            if (connector != null)
                ConnectorStateChanged(connector);
            // Sets the name and the enabled flags first; the empty-name notification then
            // refreshes every binding for the new settings.
            InvalidateCommands();
            OnPropertyChanged(string.Empty);
        }

        void ConnectorStateChanged(ICommonService service)
        {
            State = service.State;
        }

        /// <summary>
        /// Copies each statistic into its property. The explicit decimal-to-long cast truncates
        /// Turnover toward zero, so 1234.9 becomes 1234, and it throws OverflowException when the
        /// value is out of range. The statistic is saved to file on every change.
        /// </summary>
        void StatisticChanged()
        {
            LastStartTime = statistic.LastStartTime;
            TotalVolume = statistic.TotalVolume;
            TotalPnl = statistic.TotalPnl;
            BotPosition = statistic.BotPosition;
            Commission = statistic.Commission;
            DealsCount = statistic.DealsCount;
            Turnover = (long)statistic.Turnover;
            statistic.FileSave();
        }

        /// <summary>
        /// Name is refreshed here because the show command also triggers this after editing. A
        /// running bot can be neither removed nor edited, and a bot being edited can be neither
        /// started, stopped nor removed. For example, running and not editing gives start/stop
        /// enabled, remove and show disabled, and copy always enabled.
        /// </summary>
        void InvalidateCommands()
        {
            Name = settings.Name;

            var isStarted = botStartStopCommand.IsRunning;
            var isEditing = botSettingsShowCommand.IsEditing;

            botStartStopCommand.IsEnabled = !isEditing;
            botSettingsRemoveCommand.IsEnabled = !isStarted && !isEditing;
            botSettingsShowCommand.IsEnabled = !isStarted;
            botSettingsCopyCommand.IsEnabled = true;
        }
    }
}
