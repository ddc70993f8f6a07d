/*
 * Checks that cluster chart settings survive a save and a reload, both through the settings
 * sections and through the settings view model. Each test has its own file. A root built with load
 * set stands for the next run of the program, reading what earlier saves wrote.
 */
using WelteZa.Common.Services;
using WelteZa.Common.Settings;
using WelteZa.Processing.Clusters.Settings.WPF;

namespace WelteZa.Tests;

public class ClusterSettingsTests
{
    /// <summary>
    /// xUnit makes a new instance per test, so each test gets a new folder and its own
    /// clusters.json.
    /// </summary>
    private readonly IFileService file = new FileServiceManager(TestFolder.Create()).GetFileService("clusters.json");

    private CommonSettings Root(bool load = false)
    {
        var root = new CommonSettings();
        root.SetFileService(file);
        if (load)
            root.Load();
        return root;
    }

    [Fact]
    public void FillOptionValuesAddedAndRemovedAreSavedAndActiveOnesComeInDisplayOrder()
    {
        // Before any edit the section already holds its default values, Volume and Intensity among
        // them.
        var fill = Root().GetOrCreate<ClusterSettings>().FillOptionsSettings;
        var volume = fill.AvailableValues.Single(x => x.Type == ClusterFillOptionType.Volume);
        fill.Remove(fill.AvailableValues.Single(x => x.Type == ClusterFillOptionType.Intensity));
        fill.Add(new ClusterFillOptionValueSettings { Type = ClusterFillOptionType.Price, IsActive = true, DisplayIndex = 3, CustomHistogramMax = 5 });
        // Active values come back ordered by DisplayIndex: TradesCount 1, Volume 2, Price 3.
        // Volume and TradesCount are active by default, and Price is added as active.
        volume.DisplayIndex = 2;
        fill.AvailableValues.Single(x => x.Type == ClusterFillOptionType.TradesCount).DisplayIndex = 1;
        fill.Save();

        var loaded = Root(true).GetOrCreate<ClusterSettings>().FillOptionsSettings;

        Assert.Equal(11, loaded.AvailableValues.Count());
        Assert.DoesNotContain(loaded.AvailableValues, x => x.Type == ClusterFillOptionType.Intensity);
        Assert.Equal(new[] { ClusterFillOptionType.TradesCount, ClusterFillOptionType.Volume, ClusterFillOptionType.Price },
            loaded.ActiveValues.Select(x => x.Type));
        // Index 2 is the added Price value, so this shows that its own histogram maximum of 5 was
        // saved.
        Assert.Equal(5, loaded.ActiveValues[2].CustomHistogramMax);
    }

    [Fact]
    public void SetDefaultsFillsOnlyAnEmptySection()
    {
        var fill = new ClusterFillOptionsSettings();
        fill.SetDefaults();
        // Calling it twice still gives 11 values, not 22, because defaults only go into an empty
        // list.
        fill.SetDefaults();

        Assert.Equal(11, fill.AvailableValues.Count());
        Assert.Equal(new[] { ClusterFillOptionType.Volume, ClusterFillOptionType.TradesCount }, fill.ActiveValues.Select(x => x.Type));

        var saved = new ClusterFillOptionsSettings();
        saved.Add(new ClusterFillOptionValueSettings { Type = ClusterFillOptionType.VolumeBuy });
        // One saved value is enough to keep the defaults out.
        saved.SetDefaults();

        Assert.Single(saved.AvailableValues);
    }

    [Fact]
    public void ViewModelEditsReachTheirSectionsAndAreSaved()
    {
        var viewModel = new ClusterSettingsViewModel();
        viewModel.SetSettings(Root());

        viewModel.CommonSettings.GridSize = 40;
        viewModel.LabelsSettings.ShowIntensityLabel = true;
        viewModel.VolumesSettings.ShowTotalVolumes = false;
        viewModel.FillOptionsSettings.FillOptions.First(x => x.Type == ClusterFillOptionType.TradesCount).IsActive = false;
        viewModel.FillOptionsSettings.ShowLevelPrices = true;

        // There is no save call here: each edit made through the view model has already reached
        // the file.
        var loaded = Root(true).GetOrCreate<ClusterSettings>();

        Assert.Equal(40, loaded.CommonSettings.GridSize);
        Assert.True(loaded.LabelsSettings.IsVisible(ClusterLabelType.Intensity));
        Assert.Equal(new[] { ClusterLabelType.AverageVolumes }, loaded.VolumesSettings.VisibleVolumes);
        // With TradesCount switched off, Price comes out active in the saved section, yet it is
        // not among the view model's editable rows.
        Assert.Equal(new[] { ClusterFillOptionType.Price, ClusterFillOptionType.Volume }, loaded.FillOptionsSettings.ActiveValues.Select(x => x.Type));

        var reloaded = new ClusterSettingsViewModel();
        reloaded.SetSettings(Root(true));
        Assert.True(reloaded.FillOptionsSettings.ShowLevelPrices);
        Assert.DoesNotContain(reloaded.FillOptionsSettings.FillOptions, x => x.Type == ClusterFillOptionType.Price);
    }

    [Fact]
    public void SingleHistogramKeepsOnlyTheEditedRowsHistogram()
    {
        var viewModel = new ClusterSettingsViewModel();
        viewModel.SetSettings(Root());
        var rows = viewModel.FillOptionsSettings.FillOptions.ToArray();

        viewModel.FillOptionsSettings.ShowSingleHistogram = true;
        // With a single histogram on, setting one row's histogram clears the histogram of every
        // other row. The rows stay numbered 1 to n.
        rows[3].HistogramType = HistogramType.ClusterMax;

        Assert.Equal(new[] { rows[3] }, rows.Where(x => x.HistogramType != HistogramType.None));
        Assert.Equal(Enumerable.Range(1, rows.Length), rows.Select(x => x.DisplayIndex));

        var loaded = Root(true).GetOrCreate<ClusterSettings>().FillOptionsSettings;
        // The saved section reports the edited row as its override.
        Assert.Equal(rows[3].Type, loaded.GetSettingsOverride()!.Type);
    }
}
