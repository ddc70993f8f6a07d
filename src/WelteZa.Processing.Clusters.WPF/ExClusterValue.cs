/*
 * Draws one cell of a cluster values column for a single price level: an optional histogram bar
 * from the left edge, a border, and the cell text right-aligned. The owning code sets Level, Text,
 * ScaleFormat, ScaleFactor and HistogramEnabled, and each setter passes InvalidateVisual. Nothing
 * is drawn while Level is null. Sizes come from DesiredSize, since MeasureCore accepts whatever
 * size is offered.
 */
using System;
using System.Windows;
using System.Windows.Media;
using WelteZa.Common;
using WelteZa.Processing.Clusters.Settings.WPF;
using WelteZa.UI.Kit;

namespace WelteZa.Processing.Clusters.WPF
{
    [System.Diagnostics.DebuggerDisplay("ExClusterValue {Level.Price}")]
    internal class ExClusterValue : UIElement
    {
        #region property: Drawer

        private static readonly ExTextDrawer Drawer = ExClustersDrawers.FillOptionsDrawer;

        #endregion //drawer

        #region property: Value

        private IClusterLevel level;

        public IClusterLevel Level
        {
            get => this.level;
            set => FieldHelper.SetValue(ref this.level, value, InvalidateVisual);
        }

        #endregion //Value

        #region property: HistogramEnabled

        private bool histogramEnabled;

        public bool HistogramEnabled
        {
            get => this.histogramEnabled;
            set => FieldHelper.SetValue(ref this.histogramEnabled, value, InvalidateVisual);
        }

        #endregion //HistogramEnabled

        #region member: Settings

        private ClusterFillOptionValueSettings settings;

        public ClusterFillOptionValueSettings Settings
        {
            get => this.settings;
            set => FieldHelper.SetValue(ref this.settings, value, InvalidateVisual);
        }

        #endregion //Settings

        #region property: Text

        private string text = string.Empty;

        public string Text
        {
            get => this.text;
            set => FieldHelper.SetValue(ref this.text, value, InvalidateVisual);
        }

        #endregion //Text

        #region property: ScaleFormat

        private ScaleFormat scaleFormat;

        public ScaleFormat ScaleFormat
        {
            get => this.scaleFormat;
            set => FieldHelper.SetValue(ref this.scaleFormat, value, InvalidateVisual);
        }

        #endregion //ScaleFormat

        #region property: Scale

        /// <summary>
        /// Bar length as a fraction of the cell width; its sign is ignored when drawing.
        /// </summary>
        private float scaleFactor;

        public float ScaleFactor
        {
            get => this.scaleFactor;
            set => FieldHelper.SetValue(ref this.scaleFactor, value, InvalidateVisual);
        }

        #endregion //ScaleFactor
        
        #region drawer block

        protected override Size MeasureCore(Size availableSize)
        {
            return availableSize;
        }

        protected override void OnRender(DrawingContext dc)
        {
            if (Level != null)
                Render(this, dc);
        }

        private static void Render(ExClusterValue target, DrawingContext dc)
        {
            // Uses the measured size, which is the size offered in MeasureCore.
            var width = target.DesiredSize.Width;

            var rectangle = new Rect(0, 0, width, target.DesiredSize.Height);
            if (target.HistogramEnabled)
            {
                Brush brush = null;
                // Buy, Sell and Neutral pick a scale brush; None or any other value leaves the
                // brush null, so no bar is drawn.
                switch (target.scaleFormat)
                {
                    case ScaleFormat.Buy:
                        brush = ExClustersDrawers.ScaleBuyBrush;
                        break;
                    case ScaleFormat.Sell:
                        brush = ExClustersDrawers.ScaleSellBrush;
                        break;
                    case ScaleFormat.Neutral:
                        brush = ExClustersDrawers.ScaleNeutralBrush;
                        break;
                }
                if (brush != null)
                {
                    var scaleRectangle = rectangle;
                    // Example: a 60 px cell with a factor of -0.5 gives a 30 px bar starting at
                    // the left edge.
                    scaleRectangle.Width = width*Math.Abs(target.scaleFactor);
                    dc.DrawRectangle(brush, null, scaleRectangle);
                }
            }

            // The border is drawn after the bar so the bar never covers it.
            dc.DrawRectangle(null, ExClustersDrawers.CellsBorderPen, rectangle);

            var text = target.text;
            // Text wider than the cell is replaced by an ellipsis rather than trimmed.
            if (Drawer.GetTextWidth(text) > width) text = "...";
            // Anchored at the right edge and 1 px down, so the text ends flush with the cell's
            // right side.
            Drawer.DrawTextToLeft(new Point(width, 1), text, dc);
        }

        #endregion //drawer block
        
    }
}
