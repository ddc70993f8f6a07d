using System;
using System.Collections.Generic;

namespace WelteZa.UI.Kit.Toasts;

public enum ToastLevel
{
    Info,
    Success,
    Warning,
    Error
}

public enum ToastCategory
{
    Orders,
    Connectors,
    Important
}

public interface IToastService
{
    /// <summary>
    /// Sets how many toasts may be open at once; the oldest close first to make room.
    /// </summary>
    void SetMaxToastsNumber(int number);

    void Show(ToastLevel level, ToastCategory category, string text);
}

/// <summary>
/// One toast on screen; Place moves it to its slot in the stack, 0 being the screen corner.
/// </summary>
internal interface IToastView
{
    void Place(int index);

    void Close();
}

/// <summary>
/// Shows toasts stacked at the screen corner, the newest at the corner. Each closes by itself
/// after a few seconds, and no more than the maximum are open at once. Call it on the UI thread.
/// </summary>
public class ToastService : IToastService
{
    private readonly List<IToastView> toasts = new();
    private int maxToastsNumber = 5;

    public static IToastService Instance { get; } = new ToastService();

    /// <summary>
    /// Makes the view of a toast; the view calls Remove once it has closed. The lambda keeps the
    /// WPF window type from loading until a toast is shown.
    /// </summary>
    internal Func<ToastService, ToastLevel, ToastCategory, string, IToastView> CreateView { get; set; } =
        (service, level, category, text) => new ToastWindow(service, level, category, text);

    public void SetMaxToastsNumber(int number)
    {
        maxToastsNumber = Math.Max(1, number);
    }

    public void Show(ToastLevel level, ToastCategory category, string text)
    {
        while (toasts.Count >= maxToastsNumber)
        {
            var oldest = toasts[0];
            toasts.RemoveAt(0);
            oldest.Close();
        }

        toasts.Add(CreateView(this, level, category, text));
        Restack();
    }

    internal void Remove(IToastView view)
    {
        if (toasts.Remove(view))
        {
            Restack();
        }
    }

    private void Restack()
    {
        for (int i = 0; i < toasts.Count; i++)
        {
            toasts[i].Place(toasts.Count - 1 - i);
        }
    }
}
