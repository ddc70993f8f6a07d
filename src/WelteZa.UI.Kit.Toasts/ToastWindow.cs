/*
 * Shows one toast as a small topmost window at the bottom right of the work area, stacked by the
 * index that the service passes to Place. A timer started in the constructor closes it after five
 * seconds, and a left click closes it sooner. When the window closes, the timer stops and the
 * window removes itself from the ToastService.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;

namespace WelteZa.UI.Kit.Toasts;

/// <summary>
/// A small borderless window with the toast's category and text, coloured by its level; it closes
/// after a few seconds or on a click.
/// </summary>
internal class ToastWindow : Window, IToastView
{
    private const double Gap = 6;
    private static readonly TimeSpan Lifetime = TimeSpan.FromSeconds(5);

    public ToastWindow(ToastService service, ToastLevel level, ToastCategory category, string text)
    {
        WindowStyle = WindowStyle.None;
        ResizeMode = ResizeMode.NoResize;
        Topmost = true;
        ShowInTaskbar = false;
        // Not activated when shown, so it does not take focus from the window the user is working
        // in.
        ShowActivated = false;
        Width = 320;
        Height = 72;
        Background = level switch
        {
            ToastLevel.Success => Brushes.PaleGreen,
            ToastLevel.Warning => Brushes.Khaki,
            ToastLevel.Error => Brushes.LightCoral,
            _ => Brushes.LightSteelBlue
        };
        Content = new StackPanel
        {
            Margin = new Thickness(10, 6, 10, 6),
            Children =
            {
                new TextBlock { Text = category.ToString(), FontWeight = FontWeights.Bold },
                new TextBlock { Text = text, TextWrapping = TextWrapping.Wrap, TextTrimming = TextTrimming.CharacterEllipsis }
            }
        };

        // This DispatcherTimer constructor starts the timer at once, so the five seconds count
        // from construction, not from Show.
        var timer = new DispatcherTimer(Lifetime, DispatcherPriority.Normal, (_, _) => Close(), Dispatcher);
        MouseLeftButtonUp += (_, _) => Close();
        Closed += (_, _) =>
        {
            timer.Stop();
            service.Remove(this);
        };
    }

    public void Place(int index)
    {
        var area = SystemParameters.WorkArea;
        Left = area.Right - Width - Gap;
        // Index 0 is the bottom slot. Example: with a work area bottom of 1040, index 0 gets Top
        // 962 (1040 - 78) and index 1 gets Top 884.
        Top = area.Bottom - (index + 1) * (Height + Gap);
        // Only the first call shows the window; later calls just move it.
        if (!IsVisible)
        {
            Show();
        }
    }
}
