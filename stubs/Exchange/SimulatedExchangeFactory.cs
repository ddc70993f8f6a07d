// Stand-in for the exchange's servers (they can't be reached here): makes the simulated connectors.
using System.IO;
using WelteZa.Connectors.Common;
using WelteZa.Connectors.Manager;

namespace Exchange
{
	/// <summary>
	/// Register with ConnectorsManager.Register at the program's start. The file's connection is
	/// stored on the first run; each stored connection gets its own simulated exchange.
	/// </summary>
	public class SimulatedExchangeFactory : IConnectorFactory
	{
		private readonly ExchangeConfig config;
		private readonly bool runTimer;

		public SimulatedExchangeFactory(string? path = null, bool runTimer = true)
		{
			config = ExchangeConfig.Load(path ?? Path.Combine(AppContext.BaseDirectory, "exchange.json"));
			this.runTimer = runTimer;
		}

		public IEnumerable<ConnectorSettings> CreateDefaultSettings()
		{
			yield return new ConnectorSettings
			{
				ConnectionKey = new ConnectionKey(config.Connection.Id),
				ConnectionName = config.Connection.Name,
				ApiKey = config.Connection.ApiKey,
				ApiSecret = config.Connection.ApiSecret
			};
		}

		public IMarketConnector CreateConnector(IConnectorSettings settings) => new SimulatedExchange(config, settings, runTimer);
	}
}
