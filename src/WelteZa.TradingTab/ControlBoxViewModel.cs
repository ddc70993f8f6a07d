/*
 * Base for panel control boxes: each holds a SymbolViewModel fed by SetInstrumentKey, and
 * SetSettings is an empty hook that derived boxes override to pass a settings section on.
 */
namespace WelteZa.TradingTab;

using WelteZa.Common.Settings;
using WelteZa.Connectors.Common;
using WelteZa.UI.Kit;

public abstract class ControlBoxViewModel : ExNotifyBase, IHasSettings
{
    private SymbolViewModel symbolViewModel = new ();

    public SymbolViewModel Symbol => symbolViewModel;

    public virtual void SetInstrumentKey(IInstrumentKey instrumentKey)
    {
        symbolViewModel.SetInstrumentKey(instrumentKey);
    }

    /// <summary>
    /// Method open setting for panel.
    /// </summary>
    public virtual void SetSettings(CommonSettings section)
    {
    }
}
