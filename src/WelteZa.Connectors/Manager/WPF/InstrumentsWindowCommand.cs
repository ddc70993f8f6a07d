/*
 * Keeps a list of InstrumentsItem entries and a handler, opens the picker over the instrument keys
 * of every connector and passes the chosen key on. The Add methods fill the list in a fluent
 * chain. SelectItem and UnselectEditableItems change selections between openings. SelectInstrument
 * does the final step and can also be called without the window.
 */
using System.Windows.Input;
using WelteZa.Connectors.Common;
using WelteZa.Connectors.Manager.Instruments;
using WelteZa.UI.Localization;

namespace WelteZa.Connectors.Manager.WPF
{
	/// <summary>
	/// Opens the instrument picker. On OK the handler gets the chosen instrument and a new view
	/// model of each chosen item, already given the instrument; an item that is not editable keeps
	/// its selection.
	/// </summary>
	public class InstrumentsWindowCommand : ICommand
	{
		private readonly List<InstrumentsItem> items = new List<InstrumentsItem>();
		private Action<IInstrumentKey, IEnumerable<InstrumentViewModel>>? handler;

		public InstrumentsWindowCommand()
		{
		}

		public InstrumentsWindowCommand(Action<IInstrumentKey, IEnumerable<InstrumentViewModel>> handler)
		{
			this.handler = handler;
		}

		public event EventHandler? CanExecuteChanged;

		/// <summary>
		/// The header is localized once here and stored as a string, so a later language change
		/// does not update it.
		/// </summary>
		public InstrumentsWindowCommand AddTradingItem<T>(ILocalizationKey header, bool isSelected, bool isEditable) where T : InstrumentViewModel, new()
			=> Add<T>(header.Localize(), isSelected, isEditable);

		public InstrumentsWindowCommand AddModuleItem<T>(object header, bool isSelected, bool isEditable) where T : InstrumentViewModel, new()
			=> Add<T>(header.ToString()!, isSelected, isEditable);

		public void SetHandler(Action<IInstrumentKey, IEnumerable<InstrumentViewModel>> handler)
		{
			this.handler = handler;
			// CanExecute depends on the handler, so bound controls are told to ask it again.
			CanExecuteChanged?.Invoke(this, EventArgs.Empty);
		}

		public void SelectItem<T>() where T : InstrumentViewModel
		{
			// Matches the exact type only; items registered for a derived type are not selected.
			foreach(var item in items.Where(x => x.Type == typeof(T)))
				item.IsSelected = true;
		}

		public void UnselectEditableItems()
		{
			foreach(var item in items.Where(x => x.IsEditable))
				item.IsSelected = false;
		}

		public bool CanExecute(object? parameter) => handler != null;

		public void Execute(object? parameter)
		{
			var window = new InstrumentsWindow(ConnectorsManager.Connectors.SelectMany(x => x.Securities).Select(x => x.Key).ToList(), items);
			if(window.ShowDialog() == true && window.SelectedKey != null)
				SelectInstrument(window.SelectedKey);
		}

		public void SelectInstrument(IInstrumentKey instrumentKey)
		{
			// Each selected item's factory makes a new view model, and the key is set on all of
			// them before the handler receives the list.
			var models = items.Where(x => x.IsSelected).Select(x => x.Create()).ToList();
			models.ForEach(x => x.SetInstrumentKey(instrumentKey));
			handler?.Invoke(instrumentKey, models);
		}

		private InstrumentsWindowCommand Add<T>(string header, bool isSelected, bool isEditable) where T : InstrumentViewModel, new()
		{
			items.Add(new InstrumentsItem(typeof(T), header, isEditable, () => new T()) { IsSelected = isSelected });
			return this;
		}
	}
}
