using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace WelteZa.Connectors.TradingBots;

/// <summary>
/// Shows a bot's last start, milliseconds since 1970, as a local date and time; empty when the bot
/// never started (long.MinValue).
/// </summary>
public class LastStartTimeConverter : IValueConverter
{
	public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
	{
		return value is long time && time != long.MinValue
			? DateTimeOffset.FromUnixTimeMilliseconds(time).LocalDateTime.ToString(culture)
			: string.Empty;
	}

	/// <summary>
	/// One-way converter; returning UnsetValue leaves the source untouched.
	/// </summary>
	public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => DependencyProperty.UnsetValue;
}
