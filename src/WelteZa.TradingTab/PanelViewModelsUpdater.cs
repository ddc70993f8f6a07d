/*
 * Keeps a group of panels in step with the DOM panel. InitializeUpdater records the DOM panel's
 * track range and multiplicator. When that panel has settings, it also subscribes to DOM settings
 * and multiplicator changes, and those handlers cache each new value and push it to every panel
 * that implements the matching interface. InitializePanel applies the cached values to one new
 * panel and skips any value not yet known: null settings or track range, or a zero multiplicator
 * or lot. LotHandler does the same for trading quantity, and SubscribeDomSettings lets other code
 * hear DOM settings changes.
 */
using WelteZa.Common;
using WelteZa.Common.Settings;
using WelteZa.Components.DOM;
using WelteZa.Components.Multiplicator;

namespace WelteZa.TradingTab;

internal class PanelViewModelsUpdater : IDisposable
{
    private readonly IReadOnlyCollection<PanelViewModel> panels;
    private readonly DisposableAction<DomSettings> actionDomSettings = new();

    private DomPanelViewModel domPanelViewModel;
    private ITrackRange trackRange;
    private IDisposable domSettingsChangesSubscription;
    private IDisposable multiplicatorChangesSubscription;
    private DomSettings domSettings;
    /// <summary>
    /// Zero means no multiplicator has been received yet, so InitializePanel leaves the panel's
    /// multiplicator alone.
    /// </summary>
    private int multiplicator = 0;
    private decimal lot;

    public PanelViewModelsUpdater(IReadOnlyCollection<PanelViewModel> panels)
    {
        this.panels = panels;
    }

    public MultiplicatorViewModel Multiplicator => domPanelViewModel?.Multiplicator;

    public void Dispose()
    {
        domSettingsChangesSubscription?.Dispose();
        multiplicatorChangesSubscription?.Dispose();
    }

    public void InitializeUpdater(DomPanelViewModel panelDOM)
    {
        // A null DOM panel is ignored, and all cached state stays as it was.
        if (panelDOM is not null)
        {
            domPanelViewModel = panelDOM;
            trackRange = panelDOM.GetTrackRange();
            // Read even when Settings is null. The subscriptions below are made only when settings
            // exist.
            multiplicator = panelDOM.Multiplicator.Multiplicator;

            if (panelDOM.Settings is not null)
            {
                // Disposing the previous subscriptions first means InitializeUpdater can run again
                // without stacking handlers.
                domSettingsChangesSubscription?.Dispose();

                domSettings = panelDOM.Settings.GetOrCreate<DomSettings>();
                domSettingsChangesSubscription = domSettings.AddChangedHandler(DomSettingsHandler);

                multiplicatorChangesSubscription?.Dispose();

                multiplicatorChangesSubscription = panelDOM.SubscribeMultiplicatorChange(MultiplicatorHandler);
            }
        }
    }

    public void LotHandler(decimal lot)
    {
        this.lot = lot;
        // Caches the lot so that panels created later receive it in InitializePanel, as long as it
        // is not zero.
        panels.OfType<IHasTradingQuantity>().ForEach(x => x.TradingQuantity = lot);
    }

    public void InitializePanel(PanelViewModel panel)
    {
        if (panel is IHasGridSize hasGridSize && domSettings is not null)
            hasGridSize.GridSize = domSettings.LabelRoundLevel;

        if (panel is IHasMultiplicator hasMultiplicator && multiplicator != 0)
            hasMultiplicator.SetMultiplicator(multiplicator);

        // A panel that already has a track range keeps it. Only panels that have none get the DOM
        // panel's range.
        if (panel is IHasTrackRange hasTrackRange && trackRange is not null && hasTrackRange.TrackRange is null)
            hasTrackRange.TrackRange = trackRange;

        if (panel is IHasTradingQuantity hasTradingQuantity && lot != 0)
            hasTradingQuantity.TradingQuantity = lot;

        if (panel is DomModulesPanelViewModel domModule && domSettings is not null)
            domModule.SetLimitOffset(domSettings.StopLimitOffset);
    }

    public void SubscribeDomSettings(Action<DomSettings> action)
    {
        actionDomSettings.Attach(action);
    }

    private void MultiplicatorHandler(int multiplicator)
    {
        this.multiplicator = multiplicator;
        panels.OfType<IHasMultiplicator>().ForEach(x => x.SetMultiplicator(multiplicator));
    }

    private void DomSettingsHandler(CommonSettings settings)
    {
        // External listeners get the settings object first. Then each grid-size panel gets
        // LabelRoundLevel, so a level of 5 gives GridSize 5, and each DOM-module panel gets
        // StopLimitOffset as its limit offset.
        actionDomSettings.Invoke(domSettings);
        foreach (var panel in panels)
        {
            if (panel is IHasGridSize hasGridSize)
                hasGridSize.GridSize = domSettings.LabelRoundLevel;

            if (panel is DomModulesPanelViewModel domModule)
                domModule.SetLimitOffset(domSettings.StopLimitOffset);
        }
    }
}
