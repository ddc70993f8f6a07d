namespace WelteZa.TradingTab;

using System.Windows.Input;

/// <summary>
/// Represents menu item.
/// </summary>
public class MenuItem
{
    /// <summary>
    /// Gets or sets key of localized header.
    /// </summary>
    public object? HeaderKey { get; set; }

    /// <summary>
    /// Gets or sets string representing svg (scalable vector graphics) in dictionary of current theme.
    /// </summary>
    public string? IconKey { get; set; }

    /// <summary>
    /// Gets or sets command for item.
    /// </summary>
    public ICommand Command { get; set; } = default!;
}
