// Stand-in for the exchange's servers (they can't be reached here): the simulated exchange's file.
using System.IO;
using System.Text.Json;
using System.Text.Json.Serialization;
using WelteZa.Connectors.Common;

namespace Exchange
{
	/// <summary>
	/// The connection, wallet and instruments of the simulated exchange, read from exchange.json.
	/// </summary>
	public class ExchangeConfig
	{
		public ConnectionConfig Connection { get; set; } = new ConnectionConfig();
		public string Platform { get; set; } = "SmartX";
		public int Seed { get; set; }
		public int IntervalMs { get; set; }
		public decimal Leverage { get; set; } = 1;
		public Dictionary<string, decimal> Balances { get; set; } = new Dictionary<string, decimal>();
		public List<InstrumentConfig> Instruments { get; set; } = new List<InstrumentConfig>();

		public static ExchangeConfig Load(string path)
		{
			var options = new JsonSerializerOptions { PropertyNameCaseInsensitive = true, Converters = { new JsonStringEnumConverter() } };
			return JsonSerializer.Deserialize<ExchangeConfig>(File.ReadAllText(path), options)!;
		}
	}

	public class ConnectionConfig
	{
		public string Id { get; set; } = "sim";
		public string Name { get; set; } = "Simulated";
		public string ApiKey { get; set; } = string.Empty;
		public string ApiSecret { get; set; } = string.Empty;
	}

	public class InstrumentConfig
	{
		public string Symbol { get; set; } = string.Empty;
		public ExchangeType Exchange { get; set; }
		public string Base { get; set; } = string.Empty;
		public string Quote { get; set; } = string.Empty;
		public decimal Price { get; set; }
		public decimal PriceStep { get; set; }
		public decimal QuantityStep { get; set; }
		public decimal MinQuantity { get; set; }
		public decimal MaxQuantity { get; set; }
		public decimal MinNotional { get; set; }
		public decimal ContractSize { get; set; } = 1;
		public decimal Maker { get; set; }
		public decimal Taker { get; set; }
	}
}
