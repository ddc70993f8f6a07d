/*
 * Shows the main DOM view and relays its multiplicator to other listeners. SetInstrumentKey
 * creates a DomViewModel and passes it to SetViewModel. SetViewModel applies the general settings
 * (auto-center, mode, wheel step, font size), gives the DOM settings to the control box, pushes
 * stored settings and subscribes to general-settings and multiplicator changes. A multiplicator
 * chosen in the control box goes through MultiplicatorHandler into the DOM view and then to each
 * action attached through SubscribeMultiplicatorChange. The DOM view can also pick a multiplicator
 * by index through SelectMultiplicator.
 */
using System.Reflection;
using WelteZa.Common;
using WelteZa.Common.Settings;
using WelteZa.Components.DOM;
using WelteZa.Components.Multiplicator;
using WelteZa.Connectors.Common;
using WelteZa.Connectors.Manager.WPF;

namespace WelteZa.TradingTab;

[Obfuscation]
internal class DomPanelViewModel : PanelViewModel, IHasTradingQuantity
{
    public const string PanelType = "DOM";

    private readonly DomControlBoxViewModel domControlBoxViewModel;
    /// <summary>
    /// Holds the callbacks registered through SubscribeMultiplicatorChange. MultiplicatorHandler
    /// invokes them only after the DOM view has been updated.
    /// </summary>
    private readonly DisposableAction<int> multiplicatorAction;
    private DomViewModel domViewModel;
    private IDisposable? generalSettingsHandler;
    private IDisposable? multiplicatorHandler;

    public DomPanelViewModel()
    {
        domControlBoxViewModel = new();
        multiplicatorAction = new();

        // The DOM panel can be neither maximized nor closed.
        AllowMaximize = false;
        AllowClose = false;

        ControlBoxViewModel = domControlBoxViewModel;
        AttachDispose(domControlBoxViewModel);
    }

    public DomViewModel Dom { get { return domViewModel; } }

    public MultiplicatorViewModel Multiplicator { get { return domControlBoxViewModel.Multiplicator; } }

    public decimal TradingQuantity { get { return domViewModel.TradingQuantity; } set { domViewModel.TradingQuantity = value; } }

    internal ITrackRange GetTrackRange()
    {
        return domViewModel.GetTrackRange();
    }

    internal override void SetInstrumentKey(IInstrumentKey instrumentKey)
    {
        ArgumentNullException.ThrowIfNull(instrumentKey);

        domViewModel = new();
        domViewModel.SetInstrumentKey(instrumentKey);

        domControlBoxViewModel.SetInstrumentKey(instrumentKey);

        SetViewModel(domViewModel);
    }

    internal override void SetViewModel(InstrumentViewModel viewModel)
    {
        AttachDispose(domViewModel = (DomViewModel)viewModel);
        // Runs the change handler once directly, so the new view starts with the current general
        // settings instead of waiting for the first change.
        GeneralSettingsChanged(GeneralSettings);
        OnPropertyChanged(nameof(Dom));

        // Shares the DOM view's settings view model with the control box, so the box edits the
        // settings of this view.
        domControlBoxViewModel.DomSettings = domViewModel.Settings;
        domControlBoxViewModel.SetInstrumentKey(viewModel.InstrumentKey);

        if (Settings is not null)
            domViewModel.SetSettings(Settings);

        generalSettingsHandler?.Dispose();
        AttachDispose(generalSettingsHandler = GeneralSettings.AddChangedHandler(GeneralSettingsChanged));

        // A later call replaces the handler, so each change is still relayed once.
        multiplicatorHandler?.Dispose();
        multiplicatorHandler = domControlBoxViewModel.Multiplicator.OnChanged(MultiplicatorHandler);

        // Lets the DOM view pick a multiplicator by its position in the control box's
        // Multiplicators list. The choice is assigned to the control box's multiplicator.
        domViewModel.SelectMultiplicator = index => Multiplicator.Multiplicator = Multiplicator.Multiplicators[index];
    }

    internal IDisposable SubscribeMultiplicatorChange(Action<int> action)
    {
        // The caller gets the current multiplicator straight away and then each later change. The
        // returned handle is the one produced by Attach.
        action.Invoke(domViewModel.Multiplicator);
        return multiplicatorAction.Attach(action);
    }

    protected override void SetSettingsInternal(CommonSettings settings)
    {
        ArgumentNullException.ThrowIfNull(settings);

        domViewModel.SetSettings(Settings);

        domControlBoxViewModel.SetSettings(settings);
    }

    protected void GeneralSettingsChanged(CommonSettings settings)
    {
        domViewModel.UseAutoCenter = GeneralSettings.IsAutoCenter;
        domViewModel.Mode = GeneralSettings.DomMode;
        domViewModel.MouseWheelCount = GeneralSettings.WheelStep;
        domViewModel.FontSize = GeneralSettings.FontSize;
    }

    private void MultiplicatorHandler(int multiplicator)
    {
        // The DOM view is updated before the relayed listeners run, so a listener that reads the
        // view sees the new value.
        domViewModel.Multiplicator = multiplicator;

        multiplicatorAction.Invoke(multiplicator);
    }
}
