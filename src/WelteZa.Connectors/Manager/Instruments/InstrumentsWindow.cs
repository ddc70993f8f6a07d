/*
 * Shows a modal picker that lists instrument keys and adds one check box per InstrumentsItem. Each
 * list entry shows platform, exchange and symbol and keeps its key in Tag, which SelectedKey reads
 * back. Each check box writes its state straight into its InstrumentsItem, so the caller sees the
 * choices on the same objects it passed in.
 */
using System.Windows;
using System.Windows.Controls;
using WelteZa.Connectors.Common;
using WelteZa.Connectors.Manager.WPF;

namespace WelteZa.Connectors.Manager.Instruments
{
	/// <summary>
	/// An item that the picker offers beside the instruments.
	/// </summary>
	public sealed class InstrumentsItem
	{
		private readonly Func<InstrumentViewModel> create;

		public InstrumentsItem(Type type, string header, bool isEditable, Func<InstrumentViewModel> create)
		{
			Type = type;
			Header = header;
			IsEditable = isEditable;
			this.create = create;
		}

		public Type Type { get; }
		public string Header { get; }
		public bool IsEditable { get; }
		public bool IsSelected { get; set; }

		/// <summary>
		/// Calls the factory each time, so every call returns a new view model.
		/// </summary>
		public InstrumentViewModel Create() => create();
	}

	/// <summary>
	/// The instrument picker: the connectors' instruments and check boxes for the editable items.
	/// </summary>
	public class InstrumentsWindow : Window
	{
		private readonly ListBox list = new ListBox { MinHeight = 200 };

		public InstrumentsWindow(IReadOnlyList<IInstrumentKey> keys, IEnumerable<InstrumentsItem> items)
		{
			Title = "Instruments";
			Width = 360;
			SizeToContent = SizeToContent.Height;
			WindowStartupLocation = WindowStartupLocation.CenterOwner;
			Owner = Application.Current?.MainWindow;

			var panel = new StackPanel { Margin = new Thickness(8) };
			list.ItemsSource = keys.Select(x => new ListBoxItem { Content = $"{x.MarketKey.Platform} {x.MarketKey.Exchange} {x.Symbol}", Tag = x }).ToList();
			// Double-click and OK both go through Close, which does nothing while no entry is
			// selected.
			list.MouseDoubleClick += (_, _) => Close(true);
			panel.Children.Add(list);

			foreach(var item in items)
			{
				var check = new CheckBox { Content = item.Header, IsChecked = item.IsSelected, IsEnabled = item.IsEditable, Margin = new Thickness(0, 4, 0, 0) };
				// Written at once on each click, so the choice stays on the item even if the
				// dialog is then cancelled; a disabled box cannot be clicked, so the item keeps
				// its IsSelected.
				check.Click += (_, _) => item.IsSelected = check.IsChecked == true;
				panel.Children.Add(check);
			}

			var ok = new Button { Content = "OK", IsDefault = true, Width = 80, Margin = new Thickness(4) };
			ok.Click += (_, _) => Close(true);
			var cancel = new Button { Content = "Cancel", IsCancel = true, Width = 80, Margin = new Thickness(4) };
			panel.Children.Add(new StackPanel { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right, Children = { ok, cancel } });
			Content = panel;
		}

		public IInstrumentKey? SelectedKey => (list.SelectedItem as ListBoxItem)?.Tag as IInstrumentKey;

		private void Close(bool result)
		{
			if(SelectedKey == null)
				return;
			// Setting DialogResult on a window opened with ShowDialog closes it and makes
			// ShowDialog return this value; Cancel needs no handler because IsCancel closes the
			// window with false.
			DialogResult = result;
		}
	}
}
