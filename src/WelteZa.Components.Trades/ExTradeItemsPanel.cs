/*
 * Lays trade markers out from right to left across the track, each at the height of its price row,
 * and can join their centres with a connector line. UpdateData stores the collection and requests
 * a measure. MeasureOverride reuses or creates one child per trade until the width runs out.
 * ArrangeOverride places the children and records their centres, and OnRender draws lines between
 * those centres. Nothing is laid out until TrackRange is set and calculated.
 */
using WelteZa.Common;
using WelteZa.Connectors.Common;
using WelteZa.UI.Kit;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;

namespace WelteZa.Components.Trades
{
   internal class ExTradeItemsPanel : ExItemsControl<ExTradeItem>
   {
      /// <summary>
      /// Horizontal gap kept between neighbouring markers and at the right edge.
      /// </summary>
      private const float ItemsDistance = 4f;

      private readonly List<Point> connectors = new();
      private TradeItemsCollection trades;

      public ITrackRange TrackRange { get; internal set; }

      public void UpdateData(TradeItemsCollection trades)
      {
         this.trades = trades;
         InvalidateMeasure();
      }

      protected sealed override Size MeasureOverride(Size availableSize)
      {
         if (trades != null)
         {
            if (TrackRange?.IsCalculated ?? false)
            {
               // Measuring also repaints the panel, so the connector line follows the new layout.
               InvalidateVisual();

               int i = 0;
               double availableWidth = availableSize.Width;
               // Children are reused by position: the i-th trade of the reversed collection
               // updates the i-th child, and a child is created only when none exists there yet.
               foreach (var trade in trades.Reverse())
               {
                  ExTradeItem item;
                  if (VisualChildrenCount < ++i)
                  {
                     item = new ExTradeItem();
                     AddChild(item);
                  }
                  else
                  {
                     item = this[i - 1];
                  }

                  item.Level = trade.Price;
                  item.OriginalQuantityString = trade.OriginalQuantityString;
                  item.QuantityString = trade.FormattedQuantityString;
                  item.Radius = trade.Radius;
                  item.OrderSide = trade.OrderSide;
                  item.IsAggregateItem = trade.IsAggregateItem;
                  item.HighLevel = trade.HighPrice;
                  item.LowLevel = trade.LowPrice;
                  item.LevelStep = TrackRange.Step;
                  // Values are reassigned in place on reused children, so their measure and render
                  // are invalidated before Measure.
                  item.InvalidateMeasure();
                  item.InvalidateVisual();
                  item.Measure(availableSize);
                  
                  availableWidth -= (item.DesiredSize.Width + ItemsDistance);
                  // The trade that overshoots the width is already counted in i, so it keeps its
                  // child; later trades get none.
                  if (availableWidth < 0)
                  {
                     break;
                  }
               }

               // Children beyond the trades placed in this pass are dropped.
               while (VisualChildrenCount > i)
               {
                  RemoveLastChild();
               }
            }
         }

         return availableSize;
      }

      protected sealed override Size ArrangeOverride(Size finalSize)
      {
         // With no trades placed, no connector line is left from an earlier pass.
         connectors.Clear();
         if (Items.Any())
         {
            if (TrackRange?.IsCalculated ?? false)
            {
               // Starts just past the right edge. Each item moves the rectangle left by its width
               // plus ItemsDistance, so with width 500 a first item 20 wide sits at X = 476.
               Rect rect = new Rect(new Point(finalSize.Width, 0), finalSize);
               double itemHeight = ExTradesDrawers.TextDrawer.ItemHeight;

               foreach (var item in Items)
               {
                  if (item.IsAggregateItem)
                  {
                     // An aggregate block is aligned with the top of its HighLevel row and extends
                     // down over its measured height.
                     double top = GetLevelTop(item.HighLevel, itemHeight);
                     rect.Y = top;
                  }
                  else
                  {
                     double levelTop = GetLevelTop(item.Level, itemHeight);
                     double levelCenter = levelTop + (itemHeight / 2);

                     // Single markers are centred vertically on their price row.
                     rect.Y = levelCenter - (item.DesiredSize.Height / 2);
                  }

                  rect.X -= item.DesiredSize.Width + ItemsDistance;
                  rect.Width = item.DesiredSize.Width;
                  rect.Height = item.DesiredSize.Height;
                  item.Arrange(rect);

                  // Centres are stored in child order, which is the order the connector line joins
                  // them.
                  connectors.Add(new Point(rect.X + (rect.Width / 2), rect.Y + (rect.Height / 2)));
               }
            }
         }

         return finalSize;
      }

      protected override void OnRender(DrawingContext dc)
      {
         // A line needs at least two points.
         if (trades != null && trades.ShowConnectorLine && connectors.Count >= 2)
         {
            for (int i = 0; i < connectors.Count - 1; ++i)
            {
               dc.DrawLine(ExTradesDrawers.ConnectorLinePen, connectors[i], connectors[i + 1]);
            }
         }
      }

      /// <summary>
      /// Turns the step offset that TrackRange reports for the price into pixels by multiplying it
      /// by the row height.
      /// </summary>
      private double GetLevelTop(decimal level, double itemHeight)
         => TrackRange.GetTopStepsOffset(level) * itemHeight;
   }
}
