/*
 * Holds the hot key combinations for every action in memory, keyed by action, on top of one
 * HotKeysSettings file. On first use an empty file is filled with defaults and saved. The
 * dictionary is then built from the loaded sections. Edits change the shared section objects in
 * place. SaveChanges writes them to the file, and RevertChanges resets them and writes again.
 * Enumerating yields one settings object per stored action.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace WelteZa.UI.Kit.HotKeys
{
    internal class HotKeysStorage : IEnumerable<ActionHotKeysSettings>
    {
        private static readonly HotKeysStorage StorageInstance = new HotKeysStorage();
        /// <summary>
        /// Constructed, and therefore loaded from file, before the constructor body runs
        /// UpdateStorage.
        /// </summary>
        private readonly HotKeysSettings hotKeysSettings = new HotKeysSettings();
        private bool? isMarketBuyAsk;
        private Dictionary<HotKeyAction, ActionHotKeysSettings> storage = new Dictionary<HotKeyAction, ActionHotKeysSettings>();

        public HotKeysStorage()
        {
            UpdateStorage();

            // Needs MarketBuyOrder and MarketSellOrder to be in storage, because the indexer
            // throws for a missing key. The saved flag applies only when both primaries are equal.
            // Otherwise the value is null.
            this.isMarketBuyAsk = storage[HotKeyAction.MarketBuyOrder].Primary.Equals(storage[HotKeyAction.MarketSellOrder].Primary)
                ? hotKeysSettings.IsMarketBuyAsk
                : null;
        }

        public bool? IsMarketBuyAsk
        {
            get => isMarketBuyAsk;

            // Setting null only clears the in-memory value. Any non-null value is written to
            // settings and saved at once.
            set
            {
                this.isMarketBuyAsk = value;

                if (this.isMarketBuyAsk.HasValue)
                {
                    hotKeysSettings.IsMarketBuyAsk = this.isMarketBuyAsk.Value;
                    hotKeysSettings.Save(true);
                }
            }
        }

        /// <summary>
        /// Whether limit buy and limit sell share their primary combination, so that the row's side
        /// tells them apart.
        /// </summary>
        public bool IsLimitShared => storage[HotKeyAction.LimitBuyOrder].Primary.Equals(storage[HotKeyAction.LimitSellOrder].Primary);

        private IEnumerable<HotKeyAction> HotKeyActionsEnum => Enum.GetValues(typeof(HotKeyAction)).Cast<HotKeyAction>().Where(p => p != HotKeyAction.None);

        internal static HotKeysStorage Instance => StorageInstance;

        public IEnumerator<ActionHotKeysSettings> GetEnumerator() => storage.Values.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => storage.Values.GetEnumerator();

        public void ResetToDefaults()
        {
            foreach (var actionType in HotKeyActionsEnum)
            {
                ResetToDefaults(actionType);
            }
        }

        /// <summary>
        /// Copies values into the existing section instead of replacing it, so view models holding
        /// that object see the defaults. Nothing is saved here.
        /// </summary>
        public void ResetToDefaults(HotKeyAction action)
        {
            storage[action].CopyFrom(HotKeysSettingsDefaults.GetValue(action));
        }

        public void SaveChanges()
        {
            hotKeysSettings.Save(true);
        }

        public void RevertChanges()
        {
            hotKeysSettings.ResetChanges();
            hotKeysSettings.Save(true);
        }

        private void UpdateStorage()
        {
            // A count of zero means no sections were loaded, for example when the file is missing
            // or empty.
            if (hotKeysSettings.Count == 0)
            {
                FillDefaults();
            }

            // ToDictionary throws if two sections carry the same action.
            this.storage = hotKeysSettings.GetSections<ActionHotKeysSettings>().ToDictionary(x => x.Action);
        }

        private void FillDefaults()
        {
            foreach (var actionType in HotKeyActionsEnum)
            {
                hotKeysSettings.AddItem(HotKeysSettingsDefaults.GetValue(actionType));
            }

            // Saved at once so that the next load finds the defaults in the file.
            hotKeysSettings.Save(true);
        }
    }
}
