/*
 * Edits one fill option value settings object through bindable properties. SetSettings must run
 * first: it stores the settings object, copies its values into the backing fields and raises
 * PropertyChanged for each property, without firing Changed. After that, each setter that
 * SetProperty accepts writes the new value into that same stored object and then fires Changed
 * with it, so listeners receive the mutated instance itself. Type has no setter and changes only
 * through SetSettings.
 */
namespace WelteZa.Processing.Clusters.Settings.WPF;

using System;

using WelteZa.UI.Kit;

public class ClustersFillOptionsValueViewModel : ExNotifyBase
{
    private ClusterFillOptionType type;
    private int displayIndex;
    private bool isActive = true;
    private HistogramType histogramType;
    private decimal customHistogramMax;
    private ClusterFillOptionValueSettings model;

    /// <summary>
    /// Raised only by the property setters, never by SetSettings, and always passes the stored
    /// settings object.
    /// </summary>
    public event Action<ClusterFillOptionValueSettings> Changed;

    public ClusterFillOptionType Type => type;

    public int DisplayIndex
    {
        get => displayIndex;
        set
        {
            if (SetProperty(ref displayIndex, value))
            {
                model.DisplayIndex = value;
                this.OnChanged();
            }
        }
    }

    public bool IsActive
    {
        get => isActive;
        set
        {
            if (SetProperty(ref isActive, value))
            {
                model.IsActive = value;
                this.OnChanged();
            }
        }
    }

    public HistogramType HistogramType
    {
        get => histogramType;
        set
        {
            if (SetProperty(ref histogramType, value))
            {
                model.HistogramType = value;
                this.OnChanged();
            }
        }
    }

    public decimal CustomHistogramMax
    {
        get => customHistogramMax;
        set
        {
            if (SetProperty(ref customHistogramMax, value))
            {
                model.CustomHistogramMax = value;
                this.OnChanged();
            }
        }
    }

    internal ClusterFillOptionValueSettings Model => model;

    public override void Dispose()
    {
        // Clearing subscribers here means no further Changed notifications reach earlier listeners
        // after disposal.
        this.Changed = null;
        base.Dispose();
    }

    internal void SetSettings(ClusterFillOptionValueSettings settings)
    {
        ArgumentNullException.ThrowIfNull(settings, nameof(settings));

        // Backing fields are assigned directly so that loading settings neither writes back to the
        // model nor raises Changed.
        this.model = settings;
        type = settings.Type;
        displayIndex = settings.DisplayIndex;
        isActive = settings.IsActive;
        histogramType = settings.HistogramType;
        customHistogramMax = settings.CustomHistogramMax;

        OnPropertyChanged(nameof(Type));
        OnPropertyChanged(nameof(DisplayIndex));
        OnPropertyChanged(nameof(IsActive));
        OnPropertyChanged(nameof(HistogramType));
        OnPropertyChanged(nameof(CustomHistogramMax));
    }
    private void OnChanged()
    {
        this.Changed?.Invoke(this.model);
    }
}
