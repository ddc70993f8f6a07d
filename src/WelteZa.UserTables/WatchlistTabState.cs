/*
 * Holds the saved state of a watchlist tab: the table tab state plus an array of instrument keys,
 * registered once under its own section name.
 */
using System.Reflection;

using WelteZa.Common.Settings;
using WelteZa.Connectors.Common;
using WelteZa.Connectors.Manager;
using WelteZa.Core;

namespace WelteZa.UserTables;

[Obfuscation(ApplyToMembers = true)]
internal class WatchlistTabState : TableTabState
{
    private const string SectionTypeName = "WatchlistTabState";

    private static readonly FieldInstrumentKeyArray FieldInstruments = new ();

    static WatchlistTabState()
    {
        RegisterSectionType<WatchlistTabState>(SectionTypeName);
    }

    public WatchlistTabState()
    {
        SectionType = SectionTypeName;
        TabType = WatchlistTabViewModel.TabType;
    }

    /// <summary>
    /// Nullable. When no array is stored, SetSettings skips adding instruments.
    /// </summary>
    public IInstrumentKey[]? Instruments
    {
        get => GetValue(FieldInstruments);
        set => SetValue(FieldInstruments, value);
    }
}
