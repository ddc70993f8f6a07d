using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;

namespace WelteZa.UI.Kit
{
    /// <summary>
    /// Element that owns a list of child elements as its visual children; the list and the visual
    /// tree change together through AddChild and RemoveLastChild.
    /// </summary>
    public abstract class ExItemsControl<T> : FrameworkElement where T : UIElement
    {
        private readonly List<T> items = new();

        protected IEnumerable<T> Items => items;

        protected override int VisualChildrenCount => items.Count;

        protected T this[int index] => items[index];

        protected override Visual GetVisualChild(int index) => items[index];

        protected void AddChild(T child)
        {
            items.Add(child);
            AddVisualChild(child);
        }

        protected void RemoveLastChild()
        {
            if (items.Count > 0)
            {
                var last = items[items.Count - 1];
                items.RemoveAt(items.Count - 1);
                RemoveVisualChild(last);
            }
        }

        /// <summary>
        /// Marks this element and each child for a new measure and render.
        /// </summary>
        protected void InvalidateAll()
        {
            InvalidateMeasure();
            InvalidateVisual();
            foreach (var item in items)
            {
                item.InvalidateMeasure();
                item.InvalidateVisual();
            }
        }
    }
}
