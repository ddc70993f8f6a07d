/*
 * Exposes an instrument's symbol for binding. Only SetInstrumentKey can change it, and SetProperty
 * raises the change notification.
 */
using WelteZa.Connectors.Common;
using WelteZa.UI.Kit;

namespace WelteZa.TradingTab;

public class SymbolViewModel : ExNotifyBase
{
    private string symbol;

    public string Symbol
    {
        get => symbol;
        private set => SetProperty(ref symbol, value);
    }

    internal void SetInstrumentKey(IInstrumentKey instrumentKey)
    {
        Symbol = instrumentKey.Symbol;
    }
}
