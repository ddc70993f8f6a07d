/*
 * Base for the updaters: holds their track range and settings. IsReady is false while the range is
 * null or not yet calculated, and Settings is a new TradesSettings until SetSettings replaces it.
 */
using WelteZa.Common;
using WelteZa.UI.Kit;

namespace WelteZa.Components.Trades;

internal abstract class BaseUpdater : ExNotifyBase
{
    private ITrackRange trackRange;
    private TradesSettings settings = new TradesSettings();

    public ITrackRange TrackRange
    {
        get => trackRange;
        internal set => trackRange = value;
    }

    public bool IsReady => trackRange?.IsCalculated ?? false;

    protected TradesSettings Settings => settings;

    public virtual void SetSettings(TradesSettings settings)
    {
        this.settings = settings;
    }
}
