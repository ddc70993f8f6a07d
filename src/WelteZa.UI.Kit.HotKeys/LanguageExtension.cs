using System.Collections.Generic;
using WelteZa.UI.Localization;

namespace WelteZa.UI.Kit.HotKeys
{
    /// <summary>
    /// Localization keys of the action names; the key of an action is "HotKeyAction" followed by
    /// its name, such as HotKeyActionLimitBuyOrder.
    /// </summary>
    internal static class LanguageExtension
    {
        private static readonly Dictionary<HotKeyAction, ILocalizationKey> Keys = new();

        internal static ILocalizationKey AsLocalizationKey(this HotKeyAction action)
        {
            lock (Keys)
            {
                if (!Keys.TryGetValue(action, out var key))
                {
                    key = LocalizationKey.Create(nameof(HotKeyAction) + action);
                    Keys.Add(action, key);
                }

                return key;
            }
        }

        /// <summary>
        /// Gives the localized name of the action; false for None, which has no name.
        /// </summary>
        internal static bool TryLocalize(HotKeyAction action, out string translation)
        {
            translation = action == HotKeyAction.None ? string.Empty : action.AsLocalizationKey().Localize();
            return action != HotKeyAction.None;
        }
    }
}
