/*
 * Draws a step chart of best ask and best bid prices, from the panel's right edge leftward.
 * OnRender walks the chart collection from its last item back. Each item's price levels become
 * vertical centers through the track range. Each item gets a flat segment as wide as the
 * collection's Scale, joined to the previous item by a slanted segment half that wide. UpdateData
 * swaps in a new collection and requests a redraw; nothing is drawn until the track range is
 * calculated and the collection is enabled.
 */
using System.Linq;
using System.Windows;
using System.Windows.Media;
using WelteZa.Common;

namespace WelteZa.Components.Trades
{
    internal class ExSpreadChartPanel : UIElement
    {
        private SpreadChartCollection chartCollection;

        public ITrackRange TrackRange { get; internal set; }

        public void UpdateData(SpreadChartCollection chartCollection)
        {
            this.chartCollection = chartCollection;
            this.InvalidateVisual();
        }

        protected override Size MeasureCore(Size availableSize)
        {
            // Takes all the space offered, so the chart can span the full width it is given.
            return availableSize;
        }

        protected override void OnRender(DrawingContext dc)
        {
            if(TrackRange?.IsCalculated ?? false)
            {
                if (chartCollection?.IsEnabled ?? false)
                {
                    var itemHeight = ExTradesDrawers.TextDrawer.ItemHeight;

                    var width = RenderSize.Width;
                    double scale = chartCollection.Scale;
                    var halfScale = scale / 2;

                    var previousAskY = 0d;
                    var previousBidY = 0d;

                    foreach (var item in chartCollection.Reverse())
                    {
                        var bestAskY = GetLevelCenter(item.BestAsk, itemHeight);
                        var bestBidY = GetLevelCenter(item.BestBid, itemHeight);

                        // Zero marks the first item drawn, which gets no joining slant. With width
                        // 100 and Scale 10, the first flat line spans 100 to 90; the second item
                        // gets a slant from 90 to 85, then a flat line from 85 to 75.
                        if (previousAskY != 0d && previousBidY != 0d)
                        {
                            dc.DrawLine(ExTradesDrawers.SpreadChartAskPen, new Point(width, previousAskY), new Point(width - halfScale, bestAskY));
                            dc.DrawLine(ExTradesDrawers.SpreadChartBidPen, new Point(width, previousBidY), new Point(width - halfScale, bestBidY));

                            width -= halfScale;
                            // Drawing stops once the x position passes the left edge, so items
                            // beyond the visible width are skipped.
                            if (width < 0) { return; }
                        }

                        dc.DrawLine(ExTradesDrawers.SpreadChartAskPen, new Point(width, bestAskY), new Point(width - scale, bestAskY));
                        dc.DrawLine(ExTradesDrawers.SpreadChartBidPen, new Point(width, bestBidY), new Point(width - scale, bestBidY));

                        width -= scale;
                        if (width < 0) { return; }

                        previousAskY = bestAskY;
                        previousBidY = bestBidY;
                    }
                }
            }
        }

        /// <summary>
        /// Offset from the top in price steps, times the row height, plus half a row: 3 steps with
        /// rows 16 high gives 56.
        /// </summary>
        private double GetLevelCenter(decimal level, double itemHeight)
        {
            return (TrackRange.GetTopStepsOffset(level) * itemHeight) + (itemHeight / 2);
        }
    }
}
