using WelteZa.Common.Settings;
using WelteZa.Core;
using WelteZa.UI.Kit;

namespace WelteZa.GeneralSettings
{
    /// <summary>
    /// Edits the general settings section; each edit is saved at once, so the open panels follow
    /// it through the section's changed handlers.
    /// </summary>
    public class GeneralSettingsViewModel : ExNotifyBase
    {
        private readonly Core.GeneralSettings settings = CommonSettings.Default<Core.GeneralSettings>();

        public IReadOnlyList<DomMode> DomModes { get; } = Enum.GetValues<DomMode>();

        /// <summary>
        /// Only a size above zero is taken.
        /// </summary>
        public double FontSize
        {
            get => settings.FontSize;
            set => Edit(value > 0, () => settings.FontSize = value);
        }

        public bool IsAutoCenter
        {
            get => settings.IsAutoCenter;
            set => Edit(true, () => settings.IsAutoCenter = value);
        }

        public DomMode DomMode
        {
            get => settings.DomMode;
            set => Edit(true, () => settings.DomMode = value);
        }

        /// <summary>
        /// Price steps per mouse wheel notch; only a step of at least one is taken.
        /// </summary>
        public int WheelStep
        {
            get => settings.WheelStep;
            set => Edit(value >= 1, () => settings.WheelStep = value);
        }

        public bool IsShowMidPoint
        {
            get => settings.IsShowMidPoint;
            set => Edit(true, () => settings.IsShowMidPoint = value);
        }

        private void Edit(bool isValid, Action set, [System.Runtime.CompilerServices.CallerMemberName] string? propertyName = null)
        {
            if (isValid)
            {
                set();
                settings.Save();
            }

            // A refused value is notified too, so the view shows the kept one again.
            OnPropertyChanged(propertyName);
        }
    }
}
