/*
 * Keeps one ExTradeLevel per visible price row and fills it with the cumulative-volume data for
 * that row's price. Measure derives the row count from the height, and SyncItems adds or removes
 * rows and reassigns their prices from TrackRange. UpdateData forces the same sync and then copies
 * the values for each price. Arrange stacks the rows from the top.
 */
using WelteZa.Common;
using WelteZa.Connectors.Common;
using WelteZa.UI.Kit;
using System;
using System.Windows;

namespace WelteZa.Components.Trades
{
   internal class ExTradeLevelsPanel : ExItemsControl<ExTradeLevel>
   {
      private int levelsCount;
      private TradeLevelsCollection levels;

      public ITrackRange TrackRange { get; internal set; }

      public void UpdateData(TradeLevelsCollection levels)
      {
         this.levels = levels;
         // Prices are reassigned first, so each lookup below uses the current range.
         SyncItems(true);
         foreach (var levelElement in Items)
         {
            var level = levels.GetLevel(levelElement.Level);
            if (level != null)
            {
               // Bar length relative to the largest total volume; a zero maximum gives no bar
               // instead of dividing by zero.
               levelElement.VolumePercentage = levels.MaxTotalVolume != 0 ? (level.CumulativeVolume / levels.MaxTotalVolume) : 0;
               levelElement.LevelType = level.LevelType;
               levelElement.IsGridLevel = level.IsGridLevel;
               levelElement.ShowCumulativeVolumes = levels.ShowCumulativeVolumes;
            }
            else
            {
               // A price outside the levels shows no bar and no grid line.
               levelElement.VolumePercentage = 0;
               levelElement.LevelType = OrderBookSide.None;
               levelElement.IsGridLevel = false;
            }
         }
      }

      protected sealed override Size MeasureOverride(Size availableSize)
      {
         if (levels != null)
         {
            if (TrackRange?.IsCalculated ?? false)
            {
               double itemHeight = ExTradesDrawers.TextDrawer.ItemHeight;
               // Only whole rows count: height 205 with rows 20 high gives 10.
               int levelsCount = (int)Math.Floor(availableSize.Height / itemHeight);
               _ = FieldHelper.SetValue(ref this.levelsCount, levelsCount, () => SyncItems());

               var childSize = new Size(availableSize.Width, itemHeight);
               foreach (var item in Items)
               {
                  item.Measure(childSize);
               }
            }
         }

         return availableSize;
      }

      protected sealed override Size ArrangeOverride(Size finalSize)
      {
         if (TrackRange != null)
         {
            double itemHeight = ExTradesDrawers.TextDrawer.ItemHeight;
            var rect = new Rect(0, 0, finalSize.Width, itemHeight);

            foreach (var item in Items)
            {
               item.Arrange(rect);
               rect.Y += itemHeight;
            }
         }
         return finalSize;
      }

      private void SyncItems(bool forceInvalidate = false)
      {
         // A changed row count or a forced call invalidates everything before children are added
         // or removed.
         if (forceInvalidate || VisualChildrenCount != levelsCount)
         {
            InvalidateAll();
         }

         while (VisualChildrenCount < levelsCount)
         {
            AddChild(new ExTradeLevel());
         }

         while (VisualChildrenCount > levelsCount)
         {
            RemoveLastChild();
         }

         // Prices run down from TrackRange.TopValue by one Step per row: top 100 and step 0.5 give
         // 100, 99.5, 99. TrackRange must be set whenever levels is.
         if (levels != null)
         {
            decimal topValue = TrackRange.TopValue;
            foreach (var item in Items)
            {
               item.Level = topValue;
               topValue -= TrackRange.Step;
            }
         }
      }
   }
}
