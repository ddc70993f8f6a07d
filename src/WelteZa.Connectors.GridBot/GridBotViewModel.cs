using WelteZa.UI.Kit;

namespace WelteZa.Connectors.GridBot;

/// <summary>
/// View model of the bot window that GridBotOpenCommand opens; nothing in the part reads a member of
/// it, so it has none.
/// </summary>
internal class GridBotViewModel : ExNotifyBase
{
}
