/*
 * Describes a per-action hot key setting as nested settings sections. An action section holds two
 * combination sections, and the IsPrimary flag tells them apart. Each combination stores a key,
 * modifiers and a mouse button. Equality and change tracking use those three values only and
 * ignore IsPrimary. So a primary and an alternative holding the same input compare equal, and
 * marking a combination primary does not count as a change. CopyFrom moves values between sections
 * of the same shape without replacing the objects.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Windows.Input;
using WelteZa.Common.Settings;

namespace WelteZa.UI.Kit.HotKeys
{
    [DebuggerDisplay("Action: {Action}, Primary: {Primary}")]
    public class ActionHotKeysSettings : CommonSettings
    {
        private static readonly string SectionTypeName = "ActionHotKeysSettings";
        private static readonly FieldSettingsEnum<HotKeyAction> FieldAction =
            FieldSettingsBuilder.CreateEnum("action", HotKeyAction.None);

        static ActionHotKeysSettings()
        {
            RegisterSectionType<ActionHotKeysSettings>(SectionTypeName);
        }

        public ActionHotKeysSettings()
        {
            this.SectionType = SectionTypeName;
        }

        public HotKeyAction Action
        {
            get => GetValue(FieldAction);

            set => SetValue(FieldAction, value);
        }

        /// <summary>
        /// Looked up on each access. The result is null if no child section has IsPrimary set.
        /// </summary>
        public HotKeyCombinationSettings Primary => GetSections<HotKeyCombinationSettings>().FirstOrDefault(x => x.IsPrimary);

        /// <summary>
        /// Returns the first child without the primary flag. Create adds exactly one such section.
        /// </summary>
        public HotKeyCombinationSettings Alternative => GetSections<HotKeyCombinationSettings>().FirstOrDefault(x => !x.IsPrimary);

        /// <summary>
        /// Marks the given combination primary and adds an empty second section, so both Primary
        /// and Alternative resolve afterwards.
        /// </summary>
        public static ActionHotKeysSettings Create(HotKeyAction action, HotKeyCombinationSettings primaryHotKey)
        {
            var settings = new ActionHotKeysSettings
            {
                Action = action,
            };

            primaryHotKey.IsPrimary = true;
            settings.AddSection(primaryHotKey);
            settings.AddSection(new HotKeyCombinationSettings());

            return settings;
        }

        /// <summary>
        /// True when either combination's key, modifiers or button differs from its loaded value.
        /// </summary>
        public bool IsChanged() => GetSections<HotKeyCombinationSettings>().Any(x => x.IsChanged());

        /// <summary>
        /// Both sides must be for the same action. Otherwise an ArgumentException is thrown before
        /// anything is copied.
        /// </summary>
        public void CopyFrom(ActionHotKeysSettings source)
        {
            if (Action != source.Action)
            {
                throw new ArgumentException(nameof(source));
            }

            Primary.CopyFrom(source.Primary);
            Alternative.CopyFrom(source.Alternative);
        }
    }

    [DebuggerDisplay("HotKey: {Modifiers}+{KeyboardKey}, Mouse: {MouseButton}")]
    public class HotKeyCombinationSettings : CommonSettings
    {
        private static readonly string SectionTypeName = "HotKeyCombinationSettings";
        private static readonly FieldSettingsBool FieldIsPrimary = FieldSettingsBuilder.CreateBool("isPrimary", false);
        private static readonly FieldSettingsEnum<Key> FieldKeyValue = FieldSettingsBuilder.CreateEnum("keyValue", Key.None);
        private static readonly FieldSettingsEnum<ModifierKeys> FieldModifiers = FieldSettingsBuilder.CreateEnum("modifiers", ModifierKeys.None);
        private static readonly FieldSettingsEnum<MouseButton> FieldMouseButton = FieldSettingsBuilder.CreateEnum("mouseButton", MouseButton.No);

        static HotKeyCombinationSettings()
        {
            RegisterSectionType<HotKeyCombinationSettings>(SectionTypeName);
        }

        public HotKeyCombinationSettings()
        {
            this.SectionType = SectionTypeName;
        }

        public bool IsPrimary
        {
            get => GetValue(FieldIsPrimary);

            set => SetValue(FieldIsPrimary, value);
        }

        public Key KeyboardKey
        {
            get => GetValue(FieldKeyValue);

            set => SetValue(FieldKeyValue, value);
        }

        public ModifierKeys Modifiers
        {
            get => GetValue(FieldModifiers);

            set => SetValue(FieldModifiers, value);
        }

        public MouseButton MouseButton
        {
            get => GetValue(FieldMouseButton);

            set => SetValue(FieldMouseButton, value);
        }

        /// <summary>
        /// IsPrimary is left out, so only the input values count as changes.
        /// </summary>
        public bool IsChanged() => IsChanged(FieldKeyValue) || IsChanged(FieldModifiers) || IsChanged(FieldMouseButton);

        /// <summary>
        /// Compares raw values with no normalization. Callers pass keys already normalized, as
        /// GetAction does.
        /// </summary>
        public bool Equals(Key keyboardKey, ModifierKeys modifiers, MouseButton mouseButton)
            => keyboardKey == this.KeyboardKey && modifiers == this.Modifiers && mouseButton == this.MouseButton;

        /// <summary>
        /// Two combinations with the same key, modifiers and button are equal whatever their
        /// IsPrimary flag. IsLimitShared relies on this to compare primaries.
        /// </summary>
        public override bool Equals(object? obj)
        {
            return obj is HotKeyCombinationSettings model
                && model.KeyboardKey == this.KeyboardKey
                && model.Modifiers == this.Modifiers
                && model.MouseButton == this.MouseButton;
        }

        /// <summary>
        /// Hashes the same three values that Equals compares, so equal combinations hash alike.
        /// </summary>
        public override int GetHashCode() => HashCode.Combine(this.KeyboardKey, this.Modifiers, this.MouseButton);

        /// <summary>
        /// IsPrimary is not copied, so a primary section stays primary and an alternative stays
        /// alternative after a reset.
        /// </summary>
        public void CopyFrom(HotKeyCombinationSettings source)
        {
            this.KeyboardKey = source.KeyboardKey;
            this.Modifiers = source.Modifiers;
            this.MouseButton = source.MouseButton;
        }
    }
}
