using WelteZa.Common.Settings;

namespace WelteZa.Core
{
    /// <summary>
    /// The saved states of the shell's open tabs, in their order, one section each.
    /// </summary>
    public class StateSettings : CommonSettings
    {
    }
}
