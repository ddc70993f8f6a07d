/*
 * Draws one trade marker: a circle in its side's colour sized to fit its quantity text, or, for an
 * aggregate item, a rectangle spanning several price rows with the text centred. Measuring fixes
 * the size from OriginalQuantityString and the level range. Rendering reads that size back from
 * DesiredSize, so Measure must run before each render. ExTradeItemsPanel sets the properties, then
 * measures and arranges each item.
 */
using WelteZa.Common;
using WelteZa.Connectors.Common;
using WelteZa.UI.Kit;
using System;
using System.Windows;
using System.Windows.Media;

namespace WelteZa.Components.Trades
{
   internal class ExTradeItem : UIElement
   {
      /// <summary>
      /// Extra radius so the circle's edge clears the corners of the text.
      /// </summary>
      private const float TextShift = 3f;

      public decimal Level { get; set; }

      public string OriginalQuantityString { get; set; }

      public string QuantityString { get; set; }

      public double? Radius { get; set; }

      public OrderSide OrderSide { get; set; }

      public bool IsAggregateItem { get; set; }

      public decimal HighLevel { get; set; }

      public decimal LowLevel { get; set; }

      public decimal LevelStep { get; internal set; }

      protected override Size MeasureCore(Size availableSize)
      {
         if (IsAggregateItem)
         {
            double textWidth = ExTradesDrawers.TextDrawer.GetTextWidth(OriginalQuantityString);
            // Rows covered from LowLevel to HighLevel inclusive: High 101, Low 100 and Step 0.5
            // give 2 + 1 = 3 rows. LevelStep must be non-zero, since decimal division by zero
            // throws.
            double levelCount = ((double)((HighLevel - LowLevel) / LevelStep)) + 1;

            return new Size(textWidth, levelCount * ExTradesDrawers.TextDrawer.ItemHeight);
         }

         // A set Radius wins; otherwise the circle is built around the text.
         var radius = Radius ?? CalculateRadius();
         double itemSize = radius * 2;
         return new Size(itemSize, itemSize);
      }

      protected override void OnRender(DrawingContext dc)
      {
         var textWidth = ExTradesDrawers.TextDrawer.GetTextWidth(QuantityString);
         var center = new Point(DesiredSize.Width / 2, DesiredSize.Height / 2);

         if (IsAggregateItem)
         {
            dc.DrawRectangle(GetBrush(), null, DesiredSize.ToRect());
            var origin = new Point(center.X - (textWidth / 2), center.Y - (ExTradesDrawers.TextDrawer.ItemHeight / 2));
            ExTradesDrawers.TextDrawer.DrawText(origin, QuantityString, dc);
            return;
         }

         var radius = DesiredSize.Width / 2;
         dc.DrawEllipse(GetBrush(), null, center, radius, radius);

         // With a fixed Radius the text is drawn only if it fits inside the diameter; a computed
         // radius is already sized around the text.
         if (!Radius.HasValue || radius * 2 > textWidth)
         {
            var origin = new Point(center.X - (textWidth / 2), center.Y - (ExTradesDrawers.TextDrawer.ItemHeight / 2));
            ExTradesDrawers.TextDrawer.DrawText(origin, QuantityString, dc);
         }
      }

      private Brush GetBrush()
         => OrderSide switch
         {
            OrderSide.Buy => ExTradesDrawers.BidTradeBrush,
            OrderSide.Sell => ExTradesDrawers.AskTradeBrush,
            _ => ExTradesDrawers.TransparentBrush,
         };

      private double CalculateRadius()
      {
         var textWidth = ExTradesDrawers.TextDrawer.GetTextWidth(OriginalQuantityString);
         var textHeight = ExTradesDrawers.TextDrawer.FontHeight;

         // Half the diagonal of the text box, so the circle passes around its corners, plus
         // TextShift: width 30 and height 40 give 50 / 2 + 3 = 28.
         return Math.Sqrt(textWidth * textWidth + textHeight * textHeight) / 2 + TextShift;
      }
   }
}
