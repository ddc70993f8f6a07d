/*
 * Holds settings for the intensity bot type: intensity, candle percent, grid step and quantities,
 * and it supplies a view model. Creating a service or a copy throws NotSupportedException, and
 * TradingBotsManager.Save ignores this type.
 */
using WelteZa.Connectors.Common;

namespace WelteZa.Connectors.TradingBots;

internal class IntensityBotSettings : TradingBotSettings
{

	internal int Intensity { get; set; } = 500;

	internal decimal CandlePercent { get; set; } = .5m;

	internal int GridStep { get; set; } = 25;

	/// <summary>
	/// SetInstrumentKey fills the file name, statistics and default name from the key.
	/// </summary>
	internal IntensityBotSettings(IInstrumentKey key)
	{
		SetInstrumentKey(key);
	}

	internal IntensityBotSettings()
	{
		// for json reader
	}

	internal sealed override TradingBotType BotType => TradingBotType.IGB;

	internal decimal InitQuantity { get; set; }

	internal decimal GridQuantity { get; set; }

	internal override ITradingBotService GetService()
	{
		throw new NotSupportedException();
	}

	internal sealed override IDisposable GetViewModel()
	{
		return new IntensityBotSettingsViewModel().SetSettings(this);
	}

	internal override TradingBotSettings Clone()
	{
		throw new NotSupportedException();
	}
}
