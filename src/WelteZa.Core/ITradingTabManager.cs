using WelteZa.Connectors.Common;

namespace WelteZa.Core
{
    /// <summary>
    /// Opens trading tabs.
    /// </summary>
    public interface ITradingTabManager
    {
        /// <summary>
        /// Adds a new trading tab with a DOM panel for the instrument.
        /// </summary>
        void AddTradingTab(IInstrumentKey instrumentKey);
    }
}
