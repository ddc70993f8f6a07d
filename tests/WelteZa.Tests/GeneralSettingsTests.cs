/*
 * Checks that general settings edited through the view model are saved to file on every change,
 * and that sizes below their minimum are refused.
 */
using WelteZa.Common.Services;
using WelteZa.Common.Settings;
using WelteZa.Core;
using WelteZa.GeneralSettings;

namespace WelteZa.Tests;

[Collection("Exchange")]
public class GeneralSettingsTests
{
    /// <summary>
    /// Reads the section afresh from its file, so the asserts see what was written rather than the
    /// live object.
    /// </summary>
    private static Core.GeneralSettings Saved()
    {
        var saved = new Core.GeneralSettings();
        saved.SetFileService(FileServiceManager.Default.GetFileService(typeof(Core.GeneralSettings).FullName + ".json"));
        saved.Load();
        return saved;
    }

    [Fact]
    public void EachEditIsSavedAtOnceAndTellsTheSectionsListeners()
    {
        var changes = 0;
        using var listener = CommonSettings.Default<Core.GeneralSettings>().AddChangedHandler(_ => changes++);
        var viewModel = new GeneralSettingsViewModel();

        viewModel.FontSize = 15;
        viewModel.DomMode = DomMode.Compact;
        viewModel.WheelStep = 3;
        viewModel.IsAutoCenter = !viewModel.IsAutoCenter;
        viewModel.IsShowMidPoint = !viewModel.IsShowMidPoint;

        var saved = Saved();
        // Five edits give five change notifications and five values on disk, with no save call.
        Assert.Equal(5, changes);
        Assert.Equal((15d, DomMode.Compact, 3, viewModel.IsAutoCenter, viewModel.IsShowMidPoint),
            (saved.FontSize, saved.DomMode, saved.WheelStep, saved.IsAutoCenter, saved.IsShowMidPoint));
    }

    [Fact]
    public void SizesBelowTheirMinimumAreRefusedAndTheKeptValueIsShownAgain()
    {
        var viewModel = new GeneralSettingsViewModel { FontSize = 13, WheelStep = 2 };
        var notified = new List<string?>();
        viewModel.PropertyChanged += (_, e) => notified.Add(e.PropertyName);

        viewModel.FontSize = 0;
        viewModel.WheelStep = 0;

        Assert.Equal((13d, 2), (viewModel.FontSize, viewModel.WheelStep));
        Assert.Equal((13d, 2), (Saved().FontSize, Saved().WheelStep));
        // Refused values still raise PropertyChanged, so a bound field shows the kept 13 and 2
        // again.
        Assert.Equal(new[] { nameof(viewModel.FontSize), nameof(viewModel.WheelStep) }, notified);
    }
}
