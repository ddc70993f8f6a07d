using WelteZa.Common.Services;
using WelteZa.Common.Settings;

namespace WelteZa.Tests;

/// <summary>
/// The hot keys' model sections hold WPF key types, which don't load here, so the discard runs
/// through sections nested as HotKeysStorage nests them: the file's section, a section per action
/// and its combinations.
/// </summary>
public class HotKeysTests
{
    private sealed class Section : CommonSettings
    {
        private static readonly FieldSettingsInteger FieldKey = FieldSettingsBuilder.CreateInteger("keyValue");

        static Section()
        {
            RegisterSectionType<Section>(nameof(HotKeysTests) + nameof(Section));
        }

        public Section()
        {
            SectionType = nameof(HotKeysTests) + nameof(Section);
        }

        public int Key
        {
            get => GetValue(FieldKey);
            set => SetValue(FieldKey, value);
        }

        public Section Add(Section section)
        {
            AddSection(section);
            return section;
        }
    }

    [Fact]
    public void RevertPutsTheSavedBindingsBackInTheSameSectionsAndTheFile()
    {
        var file = new FileServiceManager(TestFolder.Create()).GetFileService("hotkeys.json");
        var root = new Section();
        root.SetFileService(file);
        var action = root.Add(new Section { Key = 15 });
        var primary = action.Add(new Section { Key = 40 });
        root.Save(true);

        primary.Key = 41;
        action.Add(new Section { Key = 42 });

        // HotKeysStorage.RevertChanges
        root.ResetChanges();
        root.Save(true);

        Assert.Equal(40, primary.Key);
        Assert.Same(primary, Assert.Single(action.GetSections<Section>()));
        var loaded = new Section();
        loaded.SetFileService(file);
        loaded.Load();
        Assert.Equal(40, loaded.GetSections<Section>().Single().GetSections<Section>().Single().Key);
    }
}
