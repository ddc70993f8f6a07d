/*
 * Hosts a candle chart in a docking panel and keeps its control box in step with the chart.
 * SetInstrumentKey builds a new CandlesViewModel and routes it through SetViewModel, which hands
 * the chart's Settings and Basis to the control box and notifies CandleSuite. Settings sections
 * then flow into both the chart and the control box.
 */
using System;
using WelteZa.Common.Settings;
using WelteZa.Components.Candles;
using WelteZa.Connectors.Common;
using WelteZa.Connectors.Manager.WPF;

namespace WelteZa.TradingTab;

using System.Diagnostics.CodeAnalysis;

internal class CandleChartPanelViewModel : PanelViewModel
{
    public const string PanelType = "CandleChart";

    private readonly CandleChartControlBoxViewModel controlBoxViewModel;
    private CandlesViewModel? candleViewModel;

    public CandleChartPanelViewModel()
    {
        this.controlBoxViewModel = new CandleChartControlBoxViewModel();

        this.ControlBoxViewModel = this.AttachDispose(this.controlBoxViewModel);
    }

    /// <summary>
    /// Gets candles view model of panel.
    /// </summary>
    public CandlesViewModel? CandleSuite => this.candleViewModel;

    /// <inheritdoc />
    internal override void SetInstrumentKey(IInstrumentKey instrumentKey)
    {
        ArgumentNullException.ThrowIfNull(instrumentKey);

        this.candleViewModel = new CandlesViewModel();
        this.candleViewModel.SetInstrumentKey(instrumentKey);
        this.controlBoxViewModel.SetInstrumentKey(instrumentKey);
        this.SetViewModel(this.candleViewModel);
    }

    /// <inheritdoc />
    internal override void SetViewModel([NotNull] InstrumentViewModel viewModel)
    {
        // The cast throws InvalidCastException for any view model other than a CandlesViewModel.
        this.AttachDispose(this.candleViewModel = (CandlesViewModel)viewModel);
        this.controlBoxViewModel.CandleSettings = this.candleViewModel.Settings;
        this.controlBoxViewModel.Basis = this.candleViewModel.Basis;
        this.OnPropertyChanged(nameof(this.CandleSuite));

        // Settings stays null until the base SetSettings has run, so a view model set before that
        // gets its section later through SetSettingsInternal.
        if (this.Settings != null)
        {
            this.candleViewModel.SetSettings(this.Settings);
        }
    }

    /// <inheritdoc />
    protected override void SetSettingsInternal(CommonSettings settings)
    {
        ArgumentNullException.ThrowIfNull(settings);

        // Needs a chart view model set earlier by SetInstrumentKey or SetViewModel; this.Settings
        // is the section the base SetSettings stored just before calling here.
        this.candleViewModel!.SetSettings(this.Settings!);
        this.controlBoxViewModel.SetSettings(this.Settings!);
    }
}
