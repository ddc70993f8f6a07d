namespace WelteZa.Components.DomModules;

/// <summary>
/// One row of a module: its value at a level of the ladder, and whether a grid line falls on it.
/// </summary>
public sealed record DomModuleLevel(decimal Price, decimal Value, bool IsGridLine);
