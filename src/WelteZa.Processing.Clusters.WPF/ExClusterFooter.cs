/*
 * Draws a one-line text footer under a cluster column: a bordered background box with the text
 * inside, or nothing when the text is blank. Its height comes from the shared footer text drawer.
 * Text that does not fit the width left after the margins is replaced by an ellipsis.
 */
using System.Windows;
using System.Windows.Media;
using WelteZa.Common;
using WelteZa.UI.Kit;

namespace WelteZa.Processing.Clusters.WPF
{
    internal class ExClusterFooter : UIElement
    {
        #region property: Margin

        internal static readonly Thickness Margin = new Thickness(3, 1, 3, 0);

        #endregion //Margin

        #region property: Drawer

        private static readonly ExTextDrawer Drawer = ExClustersDrawers.FooterDrawer;

        #endregion //drawer

        #region field: Text

        private string text = string.Empty;

        public string Text
        {
            get => this.text;
            set => FieldHelper.SetValue(ref this.text, value, InvalidateVisual);
        }

        #endregion //field Text

        #region drawer block
        
        protected override Size MeasureCore(Size availableSize)
        {
            // Takes the full offered width and exactly one text line of height.
            return new Size(availableSize.Width, Drawer.ItemHeight);
        }

        protected override void OnRender(DrawingContext dc)
        {
            Render(this, dc);
        }

        private static void Render(ExClusterFooter target, DrawingContext dc)
        {
            var text = target.text;
            //draw text
            if (!string.IsNullOrWhiteSpace(text))
            {
                var rectangle = new Rect(new Point(0, 0), target.RenderSize);
                dc.DrawRectangle(ExClustersDrawers.TextBackground, ExClustersDrawers.PanesBorderPen, rectangle);

                // The text rectangle is the footer less its margins, never below zero; the fit
                // check below compares the text against this width.
                rectangle.Y += Margin.Top;
                rectangle.X += Margin.Left;
                rectangle.Width = Math.Max(0, rectangle.Width - Margin.Left - Margin.Right);

                // The text is not trimmed character by character; any overflow shows only the
                // ellipsis.
                if (Drawer.GetTextWidth(text) > rectangle.Width)
                {
                    text = "...";
                }
                Drawer.DrawText(rectangle.TopLeft, text, dc);
            }
        }

        #endregion //drawer block
    }
}
