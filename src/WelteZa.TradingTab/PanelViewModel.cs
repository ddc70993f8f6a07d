/*
 * Common base for docked panels in a trading tab, carrying the docking properties, a close command
 * and the panel's settings section. SetSettings deletes any section it already holds before
 * storing the new one and calling the derived SetSettingsInternal, so a replaced section is not
 * left behind. Closing through CloseCommand deletes the section and raises Closed; Dispose also
 * deletes it and drops every Closed subscriber.
 */
using System;
using System.Windows.Automation;
using System.Windows.Input;
using DevExpress.Xpf.Docking;
using WelteZa.Common.Settings;
using WelteZa.Connectors.Common;
using WelteZa.Connectors.Manager.WPF;
using WelteZa.Core;
using WelteZa.UI.Kit;

namespace WelteZa.TradingTab;

public abstract class PanelViewModel : ExNotifyBase, ITabDocument, IMVVMDockingProperties, IDisposable, IHasSettings
{
    private readonly GeneralSettings generalSettings;
    private string tabName;
    private bool isActive;
    private double minWidth;
    private IDisposable? controlBoxViewModel;
    private string targetName = "panelGroup";

    public PanelViewModel()
    {
        // The default tab name is "guid" followed by the 32 hex digits of the "N" format, so each
        // panel has a distinct name until one is assigned.
        this.tabName = "guid" + Guid.NewGuid().ToString("N");
        this.CloseCommand = new DelegateCommand<object>(this.OnClose);
        this.generalSettings = CommonSettings.Default<GeneralSettings>();
    }

    public event EventHandler? Closed;

    public ICommand CloseCommand { get; init; }

    /// <inheritdoc />
    public string TabName
    {
        get => this.tabName;
        set => this.SetProperty(ref this.tabName, value);
    }

    public string TargetName
    {
        get => this.targetName;
        set => this.SetProperty(ref this.targetName, value);
    }

    public bool IsActive
    {
        get => this.isActive;
        set => this.SetProperty(ref this.isActive, value);
    }

    /// <inheritdoc />
    public bool AllowMaximize { get; set; } = true;

    /// <inheritdoc />
    public bool AllowClose { get; set; } = true;

    public IDisposable? ControlBoxViewModel
    {
        get => this.controlBoxViewModel;
        protected set => this.SetProperty(ref this.controlBoxViewModel, value);
    }

    public bool IsLayoutRestored { get; set; }

    /// <summary>
    /// Gets or sets minimal width of panel; it is applied only once, before the layout is restored.
    /// </summary>
    public double MinWidth
    {
        get => this.minWidth;
        set
        {
            // One-shot setter: the first positive value is stored and sets IsLayoutRestored, after
            // which every write is ignored, and zero or negative values are ignored without
            // closing it. For example, setting 0 and then 200 stores 200, and a later 300 is
            // dropped. If IsLayoutRestored is set to true from outside first, no value is ever
            // stored.
            if (!this.IsLayoutRestored && value > 0)
            {
                this.SetProperty(ref this.minWidth, value);
                this.IsLayoutRestored = true;
            }
        }
    }

    /// <summary>
    /// Gets general settings.
    /// </summary>
    internal GeneralSettings GeneralSettings => this.generalSettings;

    /// <summary>
    /// Settings section of panel.
    /// </summary>
    internal CommonSettings? Settings { get; private set; }

    public void SetSettings(CommonSettings settings)
    {
        // Deleting the old section first matters on repeat calls; on the first call Settings is
        // null and nothing is deleted.
        this.Settings?.Delete();
        this.Settings = settings;
        this.SetSettingsInternal(settings);
    }

    /// <inheritdoc />
    public override void Dispose()
    {
        this.Settings?.Delete();

        this.Closed = null;
        base.Dispose();
    }

    /// <summary>
    /// Sets instrument key of panel.
    /// </summary>
    internal abstract void SetInstrumentKey(IInstrumentKey instrumentKey);

    /// <summary>
    /// Sets view model of panel.
    /// </summary>
    internal abstract void SetViewModel(InstrumentViewModel viewModel);

    /// <summary>
    /// Method open setting for panel.
    /// </summary>
    protected abstract void SetSettingsInternal(CommonSettings settings);

    private void OnClose(object sender)
    {
        this.Settings?.Delete();
        this.Closed?.Invoke(this, EventArgs.Empty);
    }
}
