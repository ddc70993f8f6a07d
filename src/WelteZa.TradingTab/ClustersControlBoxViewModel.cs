/*
 * Control box for a clusters panel that owns its own cluster settings and basis view models,
 * created once in the constructor and attached for disposal. Instrument keys reach both the base
 * symbol and the basis, and settings reach both the cluster settings and the basis.
 */
namespace WelteZa.TradingTab;

using DevExpress.Xpf.Docking;
using WelteZa.Common.Settings;
using WelteZa.Components.Basis;
using WelteZa.Connectors.Common;
using WelteZa.Connectors.Manager.WPF;
using WelteZa.Extensions;
using WelteZa.Processing.Clusters.Settings.WPF;
using WelteZa.Processing.Clusters.WPF;
using WelteZa.UI.Kit;

using System.Diagnostics.CodeAnalysis;

internal class ClustersControlBoxViewModel : ControlBoxViewModel
{
    public ClustersControlBoxViewModel()
    {
        this.ClusterSettings = this.AttachDispose(new ClusterSettingsViewModel());
        this.ClusterBasis = this.AttachDispose(new BasisViewModel());
    }

    public ClusterSettingsViewModel ClusterSettings { get; }

    public BasisViewModel ClusterBasis { get; }

    /// <inheritdoc/>
    public override void SetInstrumentKey(IInstrumentKey instrumentKey)
    {
        base.SetInstrumentKey(instrumentKey);
        this.ClusterBasis.SetInstrumentKey(instrumentKey);
    }

    /// <summary>
    /// Does not call the base method, whose body is empty, so only the two child view models
    /// receive the section.
    /// </summary>
    public override void SetSettings(CommonSettings settings)
    {
        this.ClusterSettings.SetSettings(settings);
        this.ClusterBasis.SetSettings(settings);
    }
}
