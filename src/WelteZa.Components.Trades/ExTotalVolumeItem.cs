/*
 * Draws one total-volume row: a bar in the given brush, anchored to the right edge, with the
 * volume text right-aligned over it. The bar's width is volumePercentage of the element's width.
 * The row is one text item high and sits at the top, or at the bottom when built with
 * VerticalAlignment.Bottom. Update stores the values and requests a redraw. Until Update is called
 * with isVisible true, the element measures as zero and draws nothing.
 */
using System.Windows;
using System.Windows.Media;

namespace WelteZa.Components.Trades
{
    internal class ExTotalVolumeItem : UIElement
    {
        public ExTotalVolumeItem(Brush brush, VerticalAlignment verticalAlignment)
        {
            this.brush = brush;
            this.verticalAlignment = verticalAlignment;
        }

        private const float VolumeTextRightMargin = 5;

        private readonly Brush brush;
        private readonly VerticalAlignment verticalAlignment;

        private bool isVisible;
        private string volumeText;
        private double volumePercentage;

        internal void Update(bool isVisible, string volumeText, double volumePercentage)
        {
            this.isVisible = isVisible;
            this.volumeText = volumeText;
            this.volumePercentage = volumePercentage;
            this.InvalidateVisual();
        }

        protected override Size MeasureCore(Size availableSize)
        {
            // Hidden items measure as zero, so the panel collapses them.
            if (!isVisible)
                return new Size();

            var itemHeight = ExTradesDrawers.TextDrawer.ItemHeight;
            return new Size(availableSize.Width, itemHeight);
        }

        protected override void OnRender(DrawingContext dc)
        {
            // Empty or whitespace text, or a zero share, leaves the row blank even while it keeps
            // its measured height.
            if (!isVisible || string.IsNullOrWhiteSpace(volumeText) || volumePercentage == 0)
                return;
            
            var y = verticalAlignment == VerticalAlignment.Bottom ? RenderSize.Height - ExTradesDrawers.TextDrawer.ItemHeight : 0;

            // volumePercentage is a fraction, not a percent: 0.25 on a width of 200 gives a bar 50
            // wide starting at x 150.
            var width = RenderSize.Width * volumePercentage;
            var rect = new Rect(RenderSize.Width - width, y, width, ExTradesDrawers.TextDrawer.ItemHeight);
            dc.DrawRectangle(brush, null, rect);
            DrawTotalVolumeText(dc, y);
        }

        private void DrawTotalVolumeText(DrawingContext dc, double y)
        {
            var textWidth = ExTradesDrawers.TextDrawer.GetTextWidth(volumeText);

            // Centers the font vertically inside the row: a row 18 high with a font 12 high gives
            // an offset of 3.
            var centerOffset = (ExTradesDrawers.TextDrawer.ItemHeight - ExTradesDrawers.TextDrawer.FontHeight) / 2;
            ExTradesDrawers.TextDrawer.DrawText(new Point(RenderSize.Width - textWidth - VolumeTextRightMargin, y + centerOffset), volumeText, dc);
        }
    }
}
