/*
 * Turns a validity flag into a row background: white for valid and pink for invalid. The two
 * brushes are created once and shared.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;

namespace WelteZa.UI.Kit.HotKeys
{
    public class ValidHotKeyToColor : IValueConverter
    {
        private static readonly Brush ValidBrush = new SolidColorBrush(Colors.White);
        private static readonly Brush InvalidBrush = new SolidColorBrush(Colors.Pink);

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Expects a boxed bool. A null value or another type throws from the unboxing cast.
            return (bool)value ? ValidBrush : InvalidBrush;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => DependencyProperty.UnsetValue;
    }
}
