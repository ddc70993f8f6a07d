/*
 * Paints one price row of the track: a right-aligned bar, coloured by book side, whose width is
 * VolumePercentage of the row width, and a grid line along the row's bottom. ExTradeLevelsPanel
 * sets the properties, sizes each row to ItemHeight and stacks the rows.
 */
using WelteZa.Connectors.Common;
using WelteZa.UI.Kit;
using System.Diagnostics;
using System.Windows;
using System.Windows.Media;

namespace WelteZa.Components.Trades
{
   [DebuggerDisplay("Level={Level}, Volume={VolumePercentage}%, LevelType={LevelType}")]
   public class ExTradeLevel : UIElement
   {
      private OrderBookSide levelType;
      /// <summary>
      /// Cached bar brush, refreshed only when LevelType actually changes.
      /// </summary>
      private Brush drawingBrush = ExTradesDrawers.TransparentBrush;

      public decimal Level { get; set; }

      public decimal VolumePercentage { get; set; }

      public OrderBookSide LevelType
      {
         get
         {
            return levelType;
         }
         set
         {
            if (levelType != value)
            {
               levelType = value;
               drawingBrush = GetBrush();
            }
         }
      }

      public bool ShowCumulativeVolumes { get; set; }

      public bool IsGridLevel { get; set; }

      protected override Size MeasureCore(Size availableSize)
      {
         // Takes all the space offered; the panel offers exactly one row.
         return availableSize;
      }

      protected override void OnRender(DrawingContext dc)
      {
         // VolumePercentage is a fraction: 0.25 on a row 200 wide gives a bar 50 wide, running
         // from X = 150 to the right edge.
         double width = (this.RenderSize.Width * (double)VolumePercentage);
         Rect rect = new Rect(
            new Point(this.RenderSize.Width - width, 0),
            new Size(width, ExTradesDrawers.TextDrawer.ItemHeight)
         );

         if (ShowCumulativeVolumes)
         {
            dc.DrawRectangle(drawingBrush, null, rect);
         }

         if (IsGridLevel)
         {
            // The grid line reuses the rectangle's bottom edge but spans the full width.
            rect.X = 0;
            rect.Width = this.RenderSize.Width;
            dc.DrawLine(ExTradesDrawers.GridPen, rect.BottomLeft, rect.BottomRight);
         }
      }

      private Brush GetBrush()
         => LevelType switch
         {
            OrderBookSide.Ask => ExTradesDrawers.AskVolumeIndicatorBrush,
            OrderBookSide.Bid => ExTradesDrawers.BidVolumeIndicatorBrush,
            _ => ExTradesDrawers.TransparentBrush,
         };
   }
}
