/*
 * Holds the settings shared by the trading panels. Each property reads and writes a static field
 * descriptor through the base GetValue and SetValue. Every descriptor has a JSON name and a
 * default that applies when nothing is stored. The defaults are font size 12, auto-centering on,
 * DomMode.Full, one price step per wheel notch and the mid point line shown.
 */
using System.Reflection;

using WelteZa.Common.Settings;

namespace WelteZa.Core
{
    /// <summary>
    /// Settings that every trading panel follows: font size, DOM auto-centering, DOM mode, price
    /// steps per mouse wheel notch, and the mid point line of the trades tape.
    /// </summary>
    [Obfuscation(ApplyToMembers = true)]
    public class GeneralSettings : CommonSettings
    {
        private static readonly FieldSettingsDouble FieldFontSize = FieldSettingsBuilder.CreateDouble("fontSize", 12);
        private static readonly FieldSettingsBool FieldIsAutoCenter = FieldSettingsBuilder.CreateBool("isAutoCenter", true);
        private static readonly FieldSettingsEnum<DomMode> FieldDomMode = FieldSettingsBuilder.CreateEnum("domMode", DomMode.Full);
        private static readonly FieldSettingsInteger FieldWheelStep = FieldSettingsBuilder.CreateInteger("wheelStep", 1);
        private static readonly FieldSettingsBool FieldIsShowMidPoint = FieldSettingsBuilder.CreateBool("isShowMidPoint", true);

        public double FontSize
        {
            get => GetValue(FieldFontSize);
            set => SetValue(FieldFontSize, value);
        }

        public bool IsAutoCenter
        {
            get => GetValue(FieldIsAutoCenter);
            set => SetValue(FieldIsAutoCenter, value);
        }

        public DomMode DomMode
        {
            get => GetValue(FieldDomMode);
            set => SetValue(FieldDomMode, value);
        }

        public int WheelStep
        {
            get => GetValue(FieldWheelStep);
            set => SetValue(FieldWheelStep, value);
        }

        public bool IsShowMidPoint
        {
            get => GetValue(FieldIsShowMidPoint);
            set => SetValue(FieldIsShowMidPoint, value);
        }
    }
}
