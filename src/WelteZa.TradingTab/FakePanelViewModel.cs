/*
 * Panel with no content that cannot be closed. Setting an instrument key, a view model or settings
 * on it has no effect.
 */
using WelteZa.Common.Settings;
using WelteZa.Connectors.Common;
using WelteZa.Connectors.Manager.WPF;
using WelteZa.UI.Kit;

namespace WelteZa.TradingTab;

public class FakePanelViewModel : PanelViewModel
{
    public const string PanelType = "Fake";

    public FakePanelViewModel()
    {
        AllowClose = false;
    }

    internal override void SetInstrumentKey(IInstrumentKey instrumentKey)
    {

    }

    internal override void SetViewModel(InstrumentViewModel viewModel)
    {
    }

    protected override void SetSettingsInternal(CommonSettings settings)
    {
    }
}
