/*
 * Lays out two stacks of ExClusterLabel rows in a cluster column. The header stack follows the
 * labels settings and the footer stack follows the volumes settings, and both live in the same
 * child collection. SyncLabels grows or shrinks each stack to the requested label types and
 * refreshes the labels through LabelsAccessor. UpdateData stores the cluster, collapses the panel
 * when there is none and refreshes every label. OnRender paints background blocks sized by the two
 * stack counts, and ArrangeCore pins the header to the top and the footer to the bottom.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using WelteZa.Common;
using WelteZa.Processing.Clusters.Settings.WPF;
using WelteZa.UI.Kit;

namespace WelteZa.Processing.Clusters.WPF
{
    internal class ExClusterLabelsPanel : ExPanelBase<ExClusterLabel>
    {
        #region top \ bottom

        /// <summary>
        /// Header labels, arranged downward from the top in list order.
        /// </summary>
        private readonly List<ExClusterLabel> topLabels = new List<ExClusterLabel>();
        /// <summary>
        /// Footer labels, arranged so that the last one ends at the panel's bottom edge.
        /// </summary>
        private readonly List<ExClusterLabel> bottomLabels = new List<ExClusterLabel>();

        #endregion //top \ bottom

        #region member: ICluster

        private ICluster cluster;

        private void UpdateLabel(ExClusterLabel x)
        {
            LabelsAccessor.UpdateTarget(x,this.cluster);
        }

        internal void UpdateData(IClusterUpdater data)
        {
            this.cluster = data.Cluster;

            // A null cluster hides the panel and frees its layout space.
            Visibility = this.cluster == null ? Visibility.Collapsed : Visibility.Visible;

            Items.ForEach(x => LabelsAccessor.UpdateTarget(x, this.cluster));
        }

        #endregion //member: ICluster

        internal void UpdateSettings(ClusterLabelsSettings settings)
        {
            SyncLabels(topLabels, settings.VisibleLabels);
        }

        internal void UpdateSettings(ClusterVolumesSettings settings)
        {
            SyncLabels(bottomLabels, settings.VisibleVolumes);
        }

        #region drawer block

        protected override void OnRender(DrawingContext dc)
        {
            // The header block is one text line per top label plus 2; e.g. 3 labels with an item
            // height of 14 give 44.
            var headerHeight = topLabels.Count * ExClustersDrawers.LabelsDrawer.ItemHeight + 2;
            var rectangle = new Rect(new Point(0, 0), RenderSize);
            rectangle.Height = headerHeight;
            dc.DrawRectangle(ExClustersDrawers.PanelsBorderBrush, null, rectangle);

            // The footer block is anchored to the bottom: it starts count × ItemHeight + 2 above
            // the panel's height.
            rectangle.Y = RenderSize.Height - bottomLabels.Count * ExClustersDrawers.LabelsDrawer.ItemHeight - 2;
            rectangle.Height = RenderSize.Height - rectangle.Y;

            dc.DrawRectangle(ExClustersDrawers.PanelsBorderBrush, null, rectangle);

            // The rounded frame is shifted 2 px left and made 6 px wider than the measured width.
            // It is then reused for the header, with its height reduced by 1.
            rectangle.X -= 2;
            rectangle.Y += 1;
            rectangle.Width = DesiredSize.Width + 3 + 3;
            dc.DrawRoundedRectangle(ExClustersDrawers.PanelsBackground, ExClustersDrawers.PanesBorderPen, rectangle, 5, 5);

            rectangle.Y = 0;
            rectangle.Height = headerHeight - 1;
            dc.DrawRoundedRectangle(ExClustersDrawers.PanelsBackground, ExClustersDrawers.PanesBorderPen, rectangle, 5, 5);
        }

        #endregion //drawer block

        #region layout block

        protected override Size MeasureCore(Size availableSize)
        {
            // Each child gets the full width and one text line of height; the panel itself claims
            // the whole available height.
            var meassure = new Size(availableSize.Width, ExClustersDrawers.LabelsDrawer.ItemHeight);

            foreach (var child in Items)
                child.Measure(meassure);

            return new Size(meassure.Width, availableSize.Height);
        }

        protected override void ArrangeCore(Rect finalRect)
        {
            base.ArrangeCore(finalRect);

            var itemHeight = ExClustersDrawers.LabelsDrawer.ItemHeight;
            // Labels start 1 px from the left edge.
            var rect = new Rect(1, 0, finalRect.Width - 1, ExClustersDrawers.LabelsDrawer.ItemHeight);

            for (var i = 0; i < topLabels.Count; i++)
            {
                var child = topLabels[i];
                rect.Width = child.DesiredSize.Width;
                child.Arrange(rect);
                rect.Y += itemHeight;
            }

            // Example: a height of 300 with 2 bottom labels of 14 gives a start of 272, so the
            // last label ends at 300.
            rect.Y = finalRect.Height - bottomLabels.Count * itemHeight;

            for (var i = 0; i < bottomLabels.Count; i++)
            {
                var child = bottomLabels[i];
                rect.Width = child.DesiredSize.Width;
                child.Arrange(rect);
                rect.Y += itemHeight;
            }
        }

        #endregion //layout block

        #region helpers

        /// <summary>
        /// Makes the list hold exactly one label per value by adding or removing at the end. It
        /// then assigns the types by index and refreshes each label with the current cluster, which
        /// may be null.
        /// </summary>
        private void SyncLabels(List<ExClusterLabel> list, ClusterLabelType[] values)
        {
            var len = values.Length;
            // Measure and redraw are requested whenever labels are added or removed, since the
            // header and footer blocks follow the label counts.
            if (list.Count != len)
            {
                this.InvalidateMeasure();
                this.InvalidateVisual();
            }
            while (list.Count < len)
            {
                //создать xaml-элемент:
                var control = new ExClusterLabel();

                //поместить xaml-элемент в массив:
                list.Add(control);

                //поместить xaml-элемент в UI-treee:
                this.AddChild(control);
            }

            while (list.Count > len)
            {
                // Removing from the end keeps the remaining labels paired with the same indices.
                var control = list.Last();

                //убрать xaml-элемент из массива:
                list.Remove(control);

                //убрать xaml-элемент из UI-treee:
                this.RemoveChild(control);
            }

            for (var i = 0; i < len; i++)
            {
                list[i].Type = values[i];
            }
            list.ForEach(x =>
                LabelsAccessor.UpdateTarget(x, cluster));

        }

        #endregion //helpers
    }
}
