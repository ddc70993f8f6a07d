using System.Collections.ObjectModel;

namespace WelteZa.UI.Kit
{
    /// <summary>
    /// Observable list of the kit; views bind to its collection changes.
    /// </summary>
    public class ExObservableList<T> : ObservableCollection<T>
    {
    }
}
