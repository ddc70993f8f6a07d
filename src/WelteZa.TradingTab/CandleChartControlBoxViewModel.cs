/*
 * Control box for a candle chart panel that exposes the candle settings and basis view models
 * assigned by the owning panel, each setter raising change notification through SetProperty.
 */
namespace WelteZa.TradingTab;

using WelteZa.Components.Basis;
using WelteZa.Components.Candles;

public class CandleChartControlBoxViewModel : ControlBoxViewModel
{
    private CandlesSettingsViewModel candleSettings;
    private BasisViewModel basis;

    public CandlesSettingsViewModel CandleSettings
    {
        get => this.candleSettings;
        internal set => this.SetProperty(ref this.candleSettings, value);
    }

    public BasisViewModel Basis
    {
        get => this.basis;
        internal set => this.SetProperty(ref this.basis, value);
    }
}
