namespace WelteZa.Connectors.TradingBots;

/// <summary>
/// A bot's run on the exchange, started and stopped from the bots table.
/// </summary>
internal interface ITradingBotService
{
	void Start();

	void Stop();
}
