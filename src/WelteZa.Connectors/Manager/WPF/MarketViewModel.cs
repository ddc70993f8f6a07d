using WelteZa.Common;
using WelteZa.Common.Services;
using WelteZa.Connectors.Common;
using WelteZa.UI.Kit;

namespace WelteZa.Connectors.Manager.WPF
{
	/// <summary>
	/// Base of the view models fed by the connectors; Dispatch (ExNotifyBase) posts to the context
	/// captured at construction.
	/// </summary>
	public class MarketViewModel : ExNotifyBase
	{
		public MarketViewModel()
		{
			AttachDispose(Consumer);
		}

		public InstrumentConsumer Consumer { get; } = new InstrumentConsumer();

		public ConnectorStateViewModel? StateViewModel { get; private set; }

		/// <summary>
		/// Creates StateViewModel, which follows the connector of the current instrument.
		/// </summary>
		protected void CreateConnectorState()
		{
			var state = StateViewModel = new ConnectorStateViewModel(Dispatch);
			AttachDispose(state);
			AttachDispose(Consumer.ChangedInstrument(key => state.SetConnector(key.GetConnector())));
		}
	}

	/// <summary>
	/// A view model of one instrument: SetInstrumentKey calls OnInstrumentChanged and then renews
	/// the subscriptions that Subscribe makes.
	/// </summary>
	public class InstrumentViewModel : MarketViewModel
	{
		public InstrumentViewModel()
		{
			AttachDispose(Consumer.ChangedInstrument(OnInstrumentChanged));
			Consumer.SubscribeAction = Subscribe;
		}

		public IInstrumentKey InstrumentKey => Consumer.InstrumentKey;

		public void SetInstrumentKey(IInstrumentKey instrumentKey)
		{
			Consumer.SetInstrumentKey(instrumentKey);
			OnPropertyChanged(nameof(InstrumentKey));
		}

		protected virtual void OnInstrumentChanged(IInstrumentKey instrumentKey)
		{
		}

		protected virtual IDisposable Subscribe() => new DisposableToken(false);

		protected IDisposable SubscribeAllUserPositions(Action<IUserPosition> handler) => Consumer.SubscribeAllUserPositions(handler);
	}

	/// <summary>
	/// State of a connector; SubscribeState handlers run on each change, through the owner's
	/// Dispatch.
	/// </summary>
	public class ConnectorStateViewModel : ExNotifyBase
	{
		private readonly DisposableAction<ConnectorStateViewModel> stateChanged = new DisposableAction<ConnectorStateViewModel>();
		private readonly Action<Action> dispatch;
		private IDisposable? subscription;
		private CommonServiceState state;
		private bool isPrivate;

		public ConnectorStateViewModel(Action<Action> dispatch)
		{
			this.dispatch = dispatch;
		}

		public CommonServiceState State
		{
			get => state;
			private set => SetProperty(ref state, value);
		}

		public bool IsPrivate
		{
			get => isPrivate;
			private set => SetProperty(ref isPrivate, value);
		}

		public IDisposable SubscribeState(Action<ConnectorStateViewModel> handler) => stateChanged.Attach(handler);

		internal void SetConnector(IMarketConnector? connector)
		{
			subscription?.Dispose();
			subscription = connector?.SubscribeState(ConnectorChanged);
			if(connector != null)
				ConnectorChanged(connector);
			else
				dispatch(() =>
				{
					State = CommonServiceState.Disconnected;
					IsPrivate = false;
					stateChanged.Invoke(this);
				});
		}

		private void ConnectorChanged(IMarketConnector connector)
		{
			dispatch(() =>
			{
				State = connector.State;
				IsPrivate = connector.IsPrivate;
				stateChanged.Invoke(this);
			});
		}

		public override void Dispose()
		{
			subscription?.Dispose();
			base.Dispose();
		}
	}
}
