/*
 * Draws one caption/value row of the cluster labels block: the caption on the left and the value
 * right-aligned against the element's right edge. Setting Label or Text recomputes the combined
 * text width, which is the caption width, a fixed gap and the value width. When that width
 * outgrows the measured width while the element is rendered wider, the parent ExClusterLabelsPanel
 * is asked to invalidate all labels. The Text getter returns an ellipsis instead of the value
 * while the combined width exceeds the measured width.
 */
using System.Windows;
using System.Windows.Media;
using WelteZa.Common;
using WelteZa.Processing.Clusters.Settings.WPF;
using WelteZa.UI.Kit;

namespace WelteZa.Processing.Clusters.WPF
{
    internal class ExClusterLabel : UIElement
    {
        #region property: Drawer

        private static readonly ExTextDrawer Drawer = ExClustersDrawers.LabelsDrawer;

        #endregion //drawer

        #region member: Label type

        private ClusterLabelType labelType;

        #endregion //Label type

        #region member: Scale format

        private ScaleFormat scaleFormat;

        #endregion //Scale format

        #region member: Min col width (px)

        /// <summary>
        /// Whole pixels: caption width plus ValueInterval plus value width, each truncated to int.
        /// </summary>
        private int textWidth;

        #endregion //Column width

        #region property: Type

        internal ClusterLabelType Type
        {
            get => this.labelType;
            set => FieldHelper.SetValue(ref this.labelType, value, InvalidateVisual);
        }

        #endregion //Type

        #region property: Scale-format

        internal ScaleFormat ScaleFormat
        {
            get => this.scaleFormat;
            set => FieldHelper.SetValue(ref this.scaleFormat, value, InvalidateVisual);
        }

        #endregion //Scale-format

        #region property: Label

        internal string Label
        {
            get => this.label;
            set
            {
                // A new caption changes the combined width even when the value stays the same.
                if (!FieldHelper.SetValue(ref this.label, value, InvalidateVisual))
                    return;

                // Example: a caption 30.6 wide and a value 20.9 wide give 30 + 5 + 20 = 55. The
                // parent is invalidated only if 55 exceeds the measured width and the element is
                // rendered wider than it was measured.
                this.textWidth = (int)Drawer.GetTextWidth(this.label) + ValueInterval + (int)Drawer.GetTextWidth(this.text);
                if (this.textWidth > DesiredSize.Width && DesiredSize.Width < RenderSize.Width) ((ExClusterLabelsPanel) VisualParent).InvalidateAll();
            }
        }

        #endregion //property: Label

        #region property: Text

        private string text = string.Empty;

        private const int ValueInterval = 5;

        private const int LeftTextMargin = 2;

        internal string Text
        {
            get
            {
                // Example: a combined width of 55 with a measured width of 50 returns the
                // ellipsis; Render draws this value, not the stored text.
                return textWidth > DesiredSize.Width ? "..." : this.text;
            }
            set
            {
                // No callback is passed here: the redraw is requested below, after the width has
                // been recomputed.
                if (!FieldHelper.SetValue(ref this.text, value))
                    return;

                this.textWidth = (int)Drawer.GetTextWidth(this.label) + ValueInterval + (int)Drawer.GetTextWidth(this.text);
                if (this.textWidth > DesiredSize.Width && DesiredSize.Width < RenderSize.Width) ((ExClusterLabelsPanel) VisualParent).InvalidateAll();

                InvalidateVisual();
            }
        }

        #endregion //Text

        #region property: Column width

        /// <summary>
        /// Exposes the combined width computed by the Label and Text setters.
        /// </summary>
        internal int TextWidth => this.textWidth;

        #endregion //Column width

        #region member: label

        private string label = string.Empty;

        #endregion //Label
        
        protected override Size MeasureCore(Size availableSize)
        {
            return availableSize;
        }

        protected override void OnRender(DrawingContext dc)
        {
            Render(this, dc);
        }

        private static void Render(ExClusterLabel target, DrawingContext dc)
        {
            // Reads the Text property so an overflowing value is drawn as an ellipsis; a blank
            // result skips both the caption and the value.
            var text = target.Text;
            if (!string.IsNullOrWhiteSpace(text))
            {
                var title = target.label;
                var leftPoint = new Point(LeftTextMargin, 0);
                var rightPoint = new Point(target.RenderSize.Width, 0);

                // Buy, Sell and Neutral colour both strings with the matching volume brush. None
                // uses the drawer's default brush, and any other value draws nothing.
                switch (target.ScaleFormat)
                {
                case ScaleFormat.Buy:
                    Drawer.DrawText(leftPoint, title, ExClustersDrawers.VolumeBuyBrush, dc);
                    Drawer.DrawTextToLeft(rightPoint, text, ExClustersDrawers.VolumeBuyBrush, dc);
                    break;
                case ScaleFormat.Sell:
                    Drawer.DrawText(leftPoint, title, ExClustersDrawers.VolumeSellBrush, dc);
                    Drawer.DrawTextToLeft(rightPoint, text, ExClustersDrawers.VolumeSellBrush, dc);
                    break;
                case ScaleFormat.Neutral:
                    Drawer.DrawText(leftPoint, title, ExClustersDrawers.VolumeNeutralBrush, dc);
                    Drawer.DrawTextToLeft(rightPoint, text, ExClustersDrawers.VolumeNeutralBrush, dc);
                    break;
                case ScaleFormat.None:
                    Drawer.DrawText(leftPoint, title, dc);
                    Drawer.DrawTextToLeft(rightPoint, text, dc);
                    break;
                }
            }
        }
    }
}
