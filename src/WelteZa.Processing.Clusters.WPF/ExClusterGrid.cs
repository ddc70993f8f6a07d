/*
 * Draws horizontal grid lines across a cluster column at price levels chosen by the grid size.
 * UpdateData copies the tracker's top value, step and level count, and UpdateSettings copies the
 * visibility, grid size and alignment. OnRender draws only when all of these are set and non-zero.
 * It then walks the tracker levels one LevelHeight row at a time.
 */
using System.Windows;
using System.Windows.Media;
using WelteZa.Common;
using WelteZa.Processing.Clusters.Settings.WPF;

namespace WelteZa.Processing.Clusters.WPF
{
    internal class ExClusterGrid : UIElement
    {
        internal const int Thickness = 2;

        #region member: Tracker

        private ITrackRange tracker;

        #endregion //Tracker

        #region member: Top level

        private decimal topLevel;

        #endregion //Top level

        #region member: Step

        private decimal levelsStep;

        #endregion //levels step

        #region member: Count

        private int levelsCount;

        #endregion //Levels count

        #region member: Visible

        private bool visible;

        #endregion //Visible

        #region member: Grid size

        private int gridSize;

        #endregion //Grid size

        #region member: Alignment

        private ClusterGridAlignment alignment;

        #endregion //Alignment

        internal void UpdateData(IClusterUpdater data)
        {
            tracker = data.TrackRange;
            if (tracker != null)
            {
                FieldHelper.SetValue(ref topLevel, tracker.TopValue, InvalidateVisual);
                FieldHelper.SetValue(ref levelsStep, tracker.Step, InvalidateVisual);
                FieldHelper.SetValue(ref levelsCount, tracker.Count, InvalidateVisual);
            }
            else
            {
                // Without a tracker there is nothing to walk, so drawing is skipped.
                FieldHelper.SetValue(ref levelsCount, 0, InvalidateVisual);
            }
        }

        internal void UpdateSettings(ClusterCommonSettings settings)
        {
            FieldHelper.SetValue(ref visible, settings.ShowGridLines, InvalidateVisual);
            FieldHelper.SetValue(ref gridSize, settings.GridSize, InvalidateVisual);
            FieldHelper.SetValue(ref alignment, settings.GridAlignment, InvalidateVisual);
        }

        protected override Size MeasureCore(Size availableSize)
        {
            return availableSize;
        }

        protected override void OnRender(DrawingContext dc)
        {
            // Drawing needs the grid switched on and a non-zero grid size, top value, step and
            // level count.
            if (!visible || gridSize == 0 || topLevel == decimal.Zero || levelsStep == decimal.Zero || levelsCount == 0)
                return;

            var start = new Point(0, 0);

            // By default the line sits on the row's top edge. Center moves it down half a row and
            // Bottom a full row, so it marks the middle or lower edge of the price row.
            switch (alignment)
            {
                case ClusterGridAlignment.Center:
                    start.Y = ExClusterSuite.LevelHeight / 2;
                    break;
                case ClusterGridAlignment.Bottom:
                    start.Y = ExClusterSuite.LevelHeight;
                    break;
            }

            var rect = new Rect(start, this.RenderSize);

            foreach (var level in tracker)
            {
                // Only levels that IsMultipleOf accepts for the step and grid size get a line; Y
                // advances for every level, so each line stays on its own row.
                if (level.IsMultipleOf(levelsStep, gridSize))
                {
                    dc.DrawLine(ExClustersDrawers.GridPen, rect.TopLeft, rect.TopRight);
                }

                rect.Y += ExClusterSuite.LevelHeight;
            }
        }
    }
}
