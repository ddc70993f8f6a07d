using WelteZa.Common;
using WelteZa.Common.Settings;
using WelteZa.Connectors.Common;

namespace WelteZa.Connectors.Manager
{
	/// <summary>
	/// Makes the connectors of one kind of connection; the program's start registers it.
	/// </summary>
	public interface IConnectorFactory
	{
		/// <summary>
		/// The connections stored when none is stored yet.
		/// </summary>
		IEnumerable<ConnectorSettings> CreateDefaultSettings();

		IMarketConnector CreateConnector(IConnectorSettings settings);
	}

	/// <summary>
	/// Holds one connector per stored connection and routes each instrument to its connector.
	/// </summary>
	public static class ConnectorsManager
	{
		private static readonly object sync = new object();
		private static readonly Dictionary<IConnectionKey, IMarketConnector> connectors = new Dictionary<IConnectionKey, IMarketConnector>();
		private static readonly DisposableAction<CommonServiceMessage> messages = new DisposableAction<CommonServiceMessage>();

		public static IReadOnlyList<IMarketConnector> Connectors
		{
			get
			{
				lock(sync)
					return connectors.Values.ToList();
			}
		}

		public static IMarketConnector? GetConnector(IConnectionKey key)
		{
			lock(sync)
				return connectors.TryGetValue(key, out var connector) ? connector : null;
		}

		/// <summary>
		/// Creates and connects a connector for each stored connection that has none yet, storing
		/// the factory's default connections first when none is stored.
		/// </summary>
		public static void Register(IConnectorFactory factory)
		{
			var storage = CommonSettings.Default<ConnectorSettingsStorage>();
			if(storage.Count == 0)
			{
				foreach(var settings in factory.CreateDefaultSettings())
					storage.TryAdd(settings);
				storage.Save(true);
			}

			foreach(var settings in storage.GetSections<ConnectorSettings>())
			{
				IMarketConnector connector;
				lock(sync)
				{
					if(connectors.ContainsKey(settings.ConnectionKey))
						continue;
					connectors[settings.ConnectionKey] = connector = factory.CreateConnector(settings);
				}
				connector.SubscribeMessages(messages.Invoke);
				connector.Connect();
			}
		}

		/// <summary>
		/// Messages of all connectors, also of those registered later.
		/// </summary>
		public static IDisposable SubscribeAllMessages(Action<CommonServiceMessage> handler) => messages.Attach(handler);
	}
}
