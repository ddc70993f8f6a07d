/*
 * Stores hot key settings in a single JSON file through a shared file service and loads them on
 * construction. It keeps one root flag and a list of per-action sections. AddItem attaches the
 * file service to both combination sections of each new item.
 */
using System.Collections.Generic;
using WelteZa.Common.Services;
using WelteZa.Common.Settings;

namespace WelteZa.UI.Kit.HotKeys
{
    public class HotKeysSettings : CommonSettings
    {
        private const string FileName = "elralin.WelteZa.HotKeysSettings.json";
        private static readonly string SectionTypeName = "HotKeysSettings";
        private static readonly IFileService FileService = FileServiceManager.Default.GetFileService(FileName);
        private static readonly FieldSettingsBool FieldIsMarketBuyAsk = FieldSettingsBuilder.CreateBool("isMarketBuyAsk", true);

        static HotKeysSettings()
        {
            // Registers the type under its section name once per process, before any instance
            // loads.
            RegisterSectionType<HotKeysSettings>(SectionTypeName);
        }

        /// <summary>
        /// The section type and file service are set before Load so that loading reads from the
        /// right file.
        /// </summary>
        public HotKeysSettings()
        {
            this.SectionType = SectionTypeName;
            this.SetFileService(FileService);
            this.Load();
        }

        public IEnumerable<ActionHotKeysSettings> Items => GetSections<ActionHotKeysSettings>();

        public bool IsMarketBuyAsk
        {
            get => GetValue(FieldIsMarketBuyAsk);

            set => SetValue(FieldIsMarketBuyAsk, value);
        }

        /// <summary>
        /// The item needs its primary and alternative sections already in place, as
        /// ActionHotKeysSettings.Create builds them. Otherwise the Primary or Alternative lookup
        /// returns null.
        /// </summary>
        public void AddItem(ActionHotKeysSettings newItem)
        {
            this.AddSection(newItem);
            newItem.Primary.SetFileService(FileService);
            newItem.Alternative.SetFileService(FileService);
        }
    }
}
