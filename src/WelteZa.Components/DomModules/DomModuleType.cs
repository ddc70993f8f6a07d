namespace WelteZa.Components.DomModules;

/// <summary>
/// The module kinds; each name is also the module's menu header.
/// </summary>
public enum DomModuleType
{
    Ax,
    Ix,
    AIx,
    Tx,
}
