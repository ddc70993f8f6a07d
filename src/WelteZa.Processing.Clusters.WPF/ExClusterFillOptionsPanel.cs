/*
 * Hosts a row of ExClusterValuesPanel columns for one cluster and can paint one combined histogram
 * behind them. UpdateSettings sizes the child list to the active value settings. When a single
 * histogram is requested and an override setting exists, it turns off each child's own bars.
 * UpdateData passes the data to every child and keeps the cluster and tracker for the combined
 * drawing. During measure each child is given the shared ColumnWidth, and children are laid out
 * left to right with ExClusterValuesPanel.Margin.Right between them.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using WelteZa.Common;
using WelteZa.Processing.Clusters.Settings.WPF;

namespace WelteZa.Processing.Clusters.WPF
{
    internal class ExClusterFillOptionsPanel : ExPanelBase<ExClusterValuesPanel>
    {
        #region member: column width

        private double columnWidth;

        /// <summary>
        /// Setting the width only requests a new measure; MeasureCore then pushes the width to each
        /// child.
        /// </summary>
        internal double ColumnWidth
        {
            get => this.columnWidth;
            set => FieldHelper.SetValue(ref this.columnWidth, value, InvalidateMeasure);
        }

        #endregion //column width

        #region member: show single histogram

        private bool showSingleHistogram;
        private ClusterFillOptionValueSettings singleHistogram;

        #endregion //show single histogram

        #region member: cluster

        private ICluster cluster;

        #endregion //cluster

        #region member: Tracker

        private ITrackRange tracker;

        #endregion //Tracker

        internal void UpdateData(IClusterUpdater data)
        {
            cluster = data.Cluster;
            tracker = data.TrackRange;

            Items.ForEach(x => x.UpdateData(data));

            // Children redraw themselves, so the panel repaints only when it draws the combined
            // histogram.
            if (showSingleHistogram)
                InvalidateVisual();
        }


        internal void UpdateSettings(ClusterFillOptionsSettings settings)
        {
            FieldHelper.SetValue(ref showSingleHistogram, settings.ShowSingleHistogram, InvalidateVisual);
            if (showSingleHistogram)
            {
                this.singleHistogram = settings.GetSettingsOverride();
                // The single histogram stays on only when an override setting is returned; a null
                // result switches it back off, so each child draws its own bars again.
                showSingleHistogram = singleHistogram != null;
            }

            var values = settings.ActiveValues;

            // Child i is paired with active value i, so the child count must match before indexing
            // with this[i].
            SyncChildCount(values.Length);

            var i = 0;
            foreach (var valueSettings in values)
            {
                var panel = this[i];

                // Per-column bars are turned off only while a single histogram is drawn.
                panel.HistogramEnabled = !showSingleHistogram;
                panel.UpdateSettings(valueSettings);

                i++;
            }
        }
        

        #region drawer block

        protected override void OnRender(DrawingContext dc)
        {
            if (!showSingleHistogram || tracker == null || cluster == null)
                return;

            Render(this, dc);
        }

        private static void Render(ExClusterFillOptionsPanel target, DrawingContext dc)
        {
            // The combined bar can span all columns: its full width is the column width times the
            // number of visual children, e.g. 3 children of 40 give 120.
            var width = target.columnWidth * target.VisualChildrenCount;
            var rowHeight = ExClusterSuite.LevelHeight;

            var rectangle = new Rect(0, 0, width, rowHeight);

            // One row per tracker level, top to bottom. Rows without level data are skipped but
            // still advance Y, so later bars stay on their own price rows.
            foreach (var level in target.tracker)
            {
                var data = target.cluster.Levels[level];
                if (data != null)
                {
                    var format = LevelValueAccessor.GetScaleFormat(target.singleHistogram, data, target.cluster);
                    Brush brush;
                    switch (format)
                    {
                        case ScaleFormat.Buy: brush = ExClustersDrawers.ScaleBuyBrush; break;
                        case ScaleFormat.Sell: brush = ExClustersDrawers.ScaleSellBrush; break;
                        case ScaleFormat.Neutral: brush = ExClustersDrawers.ScaleNeutralBrush; break;
                        // Any format other than Buy, Sell or Neutral ends the whole pass, so no
                        // later rows are drawn.
                        default: return;
                    }

                    var factor = LevelValueAccessor.GetScaleFactor(target.singleHistogram, data, target.cluster);

                    // Bar length is proportional to the absolute scale factor; e.g. a factor of
                    // -0.25 on a width of 120 gives 30.
                    rectangle.Width = width * Math.Abs(factor);

                    dc.DrawRectangle(brush, null, rectangle);
                }
                rectangle.Y += rowHeight;
            }
        }

        #endregion //drawer block

        #region layout block

        protected override Size MeasureCore(Size availableSize)
        {
            if (!Items.Any())
            {
                // With no columns, the panel still reserves two column widths.
                return new Size(columnWidth * 2, availableSize.Height);
            }

            var panelSize = new Size(0, availableSize.Height);
            foreach (var child in Items)
            {
                child.ColumnWidth = columnWidth;
                child.Measure(availableSize);

                panelSize.Width += child.DesiredSize.Width + ExClusterValuesPanel.Margin.Right;
            }
            // Margins go only between columns, so the trailing one is taken off: three children 40
            // wide with a right margin of 2 give 124.
            panelSize.Width -= ExClusterValuesPanel.Margin.Right;

            return panelSize;
        }

        protected override void ArrangeCore(Rect finalRect)
        {
            base.ArrangeCore(finalRect);

            var currentLeft = 0d;
            foreach (var child in Items)
            {
                // Uses the same spacing as MeasureCore, so the arranged positions add up to the
                // measured width.
                var rect = new Rect(currentLeft, 0, child.DesiredSize.Width, finalRect.Height);
                child.Arrange(rect);
                currentLeft += child.DesiredSize.Width + ExClusterValuesPanel.Margin.Right;
            }
        }

        #endregion //layout block

        #region helpers

        /// <summary>
        /// Walks up the visual tree from the child's parent and returns the first ancestor of type
        /// T, or null when the root is reached without a match.
        /// </summary>
        private static T FindParentOfType<T>(DependencyObject child) where T : DependencyObject
        {
            var parentObject = child;
            do
            {
                parentObject = VisualTreeHelper.GetParent(parentObject);
                if (parentObject is T t)
                    return t;
            } while (parentObject != null);

            return default;
        }

        #endregion //helpers
    }
}
