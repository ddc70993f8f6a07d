namespace WelteZa.Connectors.TradingBots;

/// <summary>
/// The kinds of trading bots; the name is also part of each bot's strategy id and file name.
/// </summary>
internal enum TradingBotType
{
	/// <summary>Grid bot.</summary>
	SGB,

	/// <summary>Intensity bot.</summary>
	IGB,
}
