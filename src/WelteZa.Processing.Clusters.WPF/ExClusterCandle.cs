/*
 * Draws a thin candle body for one cluster column: a rectangle spanning the price rows between the
 * cluster's open and close prices, coloured by direction. UpdateData copies the open and close
 * prices and the tracker's window and step, passing InvalidateVisual to each field update.
 * OnRender maps those prices to rows of LevelHeight pixels, counted down from the tracker's top
 * value. A body wholly outside the visible window is not drawn, and a body that is partly visible
 * is clipped to the window.
 */
using System.Windows;
using System.Windows.Media;
using WelteZa.Common;
using WelteZa.Processing.Clusters.Settings.WPF;

namespace WelteZa.Processing.Clusters.WPF
{
    internal class ExClusterCandle : UIElement
    {
        /// <summary>
        /// Fixed pixel width, used both as the measured width and as the width of the drawn
        /// rectangle.
        /// </summary>
        internal const double CandleWidth = 6;

        #region member: Tracker

        private ITrackRange tracker;

        #endregion //Tracker

        #region member: Top price

        private decimal topLevel;

        #endregion //Top price

        #region member: Bottom price

        private decimal bottomLevel;

        #endregion //Bottom price

        #region member: Levels step

        private decimal levelsStep;

        #endregion //Levels step

        #region member: Open price level

        private decimal openLevel;

        #endregion //Open price level

        #region member: Close price level

        private decimal closeLevel;

        #endregion //Close price level

        internal void UpdateData(IClusterUpdater data)
        {
            tracker = data.TrackRange;
            // With no cluster or no range, both prices fall back to zero, so open equals close and
            // any body drawn uses the neutral brush.
            if (data.Cluster?.Range == null)
            {
                FieldHelper.SetValue(ref openLevel, decimal.Zero, InvalidateVisual);
                FieldHelper.SetValue(ref closeLevel, decimal.Zero, InvalidateVisual);
            }
            else
            {
                FieldHelper.SetValue(ref openLevel, data.Cluster.Levels.OpenLevel.Price, InvalidateVisual);
                FieldHelper.SetValue(ref closeLevel, data.Cluster.Levels.CloseLevel.Price, InvalidateVisual);
            }
            FieldHelper.SetValue(ref topLevel, data.TrackRange.TopValue, InvalidateVisual);
            FieldHelper.SetValue(ref bottomLevel, data.TrackRange.BottomValue, InvalidateVisual);
            FieldHelper.SetValue(ref levelsStep, data.TrackRange.Step, InvalidateVisual);
        }

        protected override Size MeasureCore(Size availableSize)
        {
            return new Size(CandleWidth, availableSize.Height);
        }


        #region Draw Block

        protected override void OnRender(DrawingContext dc)
        {
            // Render divides by the step, so nothing is drawn until UpdateData has supplied a
            // non-zero step.
            if (levelsStep == decimal.Zero) return;

            Render(this, dc);
        }

        private static void Render(ExClusterCandle sender, DrawingContext dc)
        {
            var o = sender.openLevel;
            var c = sender.closeLevel;

            var brush = ExClustersDrawers.VolumeNeutralBrush;
            // After this branch, o holds the lower price and c the higher one, whatever the
            // direction; equal prices keep the neutral brush.
            if (o < c)
            {
                brush = ExClustersDrawers.VolumeBuyBrush;
            }
            else if (o > c)
            {
                o = sender.closeLevel;
                c = sender.openLevel;

                brush = ExClustersDrawers.VolumeSellBrush;
            }

            var ho = sender.tracker.TopValue;
            var lo = sender.tracker.BottomValue;

            //за пределами отображаемых границ
            if (o > ho || c < lo) return;

            // Clamp to the visible window so the rectangle never starts above the top row or runs
            // past the bottom row.
            if (o < lo) o = lo;
            if (c > ho) c = ho;

            var step = sender.levelsStep;

            var rowHeight = ExClusterSuite.LevelHeight;

            //top point:
            var diffTop = ho - c;
            // Rows are counted down from the window top, and the (int) cast drops partial steps.
            // Example: top 102, c 101, step 0.25 gives 4 rows, so the body starts at 4 ×
            // LevelHeight.
            var pointTop = ((int)(diffTop / step)) * rowHeight;

            //size:
            var diffWidth = c - o;
            // Adding one step makes the height include both end rows. Example: o 100.5, c 101,
            // step 0.25 gives (0.5 + 0.25) / 0.25 = 3 rows; equal prices still give one row.
            var height = ((int)((diffWidth + step) / step)) * rowHeight;

            var rectangle = new Rect
            {
                X = 0,
                Y = pointTop,
                Width = CandleWidth,
                Height = height,
            };
            dc.DrawRectangle(brush, null, rectangle);
        }

        #endregion //draw block
    }
}
