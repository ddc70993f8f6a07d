using System.ComponentModel;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;

namespace WelteZa.UI.Kit
{
    /// <summary>
    /// Data grid of the kit. ColumnsState holds the columns' order and widths as text, so a view
    /// model can save the layout: the grid writes it when the user moves or resizes a column and
    /// applies it when it is loaded or set.
    /// </summary>
    public class ExDataGrid : DataGrid
    {
        public static readonly DependencyProperty ColumnsStateProperty = DependencyProperty.Register(
            nameof(ColumnsState), typeof(string), typeof(ExDataGrid),
            new FrameworkPropertyMetadata(string.Empty, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, (d, _) => ((ExDataGrid)d).ApplyColumnsState()));

        private static readonly DependencyPropertyDescriptor WidthDescriptor = DependencyPropertyDescriptor.FromProperty(DataGridColumn.WidthProperty, typeof(DataGridColumn));

        private bool isApplying;

        public ExDataGrid()
        {
            ColumnReordered += (_, _) => SaveColumnsState();
            Loaded += (_, _) => ApplyColumnsState();
            Columns.CollectionChanged += (_, e) =>
            {
                foreach (var column in e.NewItems?.OfType<DataGridColumn>() ?? Enumerable.Empty<DataGridColumn>())
                    WidthDescriptor.AddValueChanged(column, (_, _) => SaveColumnsState());
            };
        }

        /// <summary>
        /// "displayIndex:width" of each column, in the columns' order, joined by ';'.
        /// </summary>
        public string ColumnsState
        {
            get => (string)GetValue(ColumnsStateProperty);
            set => SetValue(ColumnsStateProperty, value);
        }

        private void SaveColumnsState()
        {
            if (isApplying || !IsLoaded)
                return;

            ColumnsState = string.Join(";", Columns.Select(x => string.Create(CultureInfo.InvariantCulture, $"{x.DisplayIndex}:{x.ActualWidth:0.#}")));
        }

        private void ApplyColumnsState()
        {
            var items = (ColumnsState ?? string.Empty).Split(';', StringSplitOptions.RemoveEmptyEntries);
            if (items.Length != Columns.Count)
                return;

            isApplying = true;
            try
            {
                for (var i = 0; i < items.Length; i++)
                {
                    var parts = items[i].Split(':');
                    if (parts.Length == 2 && int.TryParse(parts[0], out var index) && index >= 0 && index < Columns.Count
                        && double.TryParse(parts[1], NumberStyles.Float, CultureInfo.InvariantCulture, out var width) && width > 0)
                    {
                        Columns[i].DisplayIndex = index;
                        Columns[i].Width = new DataGridLength(width);
                    }
                }
            }
            finally
            {
                isApplying = false;
            }
        }
    }
}
