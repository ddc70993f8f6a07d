/*
 * Hosts the trades view: a spread chart, price-level bars, trade markers and ask and bid
 * total-volume items, all stacked over the same full area, plus a midline the control draws
 * itself. When the DataContext becomes a TradesViewModel, the control subscribes to its updaters
 * and forwards each update to the matching child. It keeps localTrackRange, either the bound
 * TrackRange or a copy scaled to the visible row count, and hands it to the three panels so they
 * share one price-to-row mapping. Font changes on the control are copied into the static text
 * drawer that supplies text widths and row heights.
 */
using WelteZa.Common;
using WelteZa.Connectors.Common;
using WelteZa.UI.Kit;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace WelteZa.Components.Trades
{
   public class ExTradesControl : Control
   {
      /// <summary>
      /// The bound track range; each change replaces localTrackRange directly, without scaling.
      /// </summary>
      public static readonly DependencyProperty TrackRangeProperty =
      DependencyProperty.Register("TrackRange", typeof(ITrackRange), typeof(ExTradesControl), new PropertyMetadata(OnTrackRangeChanged));

      private readonly List<UIElement> items = new();
      private readonly ExTradeItemsPanel tradesPanel = new();
      private readonly ExTradeLevelsPanel levelsPanel = new();
      private readonly ExSpreadChartPanel spreadChartPanel = new();
      private readonly ExTotalVolumeItem asksTotalVolume = new(ExTradesDrawers.TotalAskVolumeBrush, VerticalAlignment.Top);
      private readonly ExTotalVolumeItem bidsTotalVolume = new(ExTradesDrawers.TotalBidVolumeBrush, VerticalAlignment.Bottom);

      private TradesViewModel tradesViewModel;
      private IDisposable updateSubscriptions;
      private TrackRange localTrackRange;
      private bool useDomTrackRange;
      private int levelsCount;

      static ExTradesControl()
      {
         // Font family and size changes are pushed into the static TextDrawer, so row height and
         // text widths follow the control's font.
         FontFamilyProperty.OverrideMetadata(typeof(ExTradesControl), new FrameworkPropertyMetadata(UpdateDrawer));
         // Font size - in device independent units
         FontSizeProperty.OverrideMetadata(typeof(ExTradesControl), new FrameworkPropertyMetadata(UpdateDrawer));
      }

      public ExTradesControl()
      {
         DataContextChanged += OnDataContextChanged;

         // The order of adding sets the drawing order: later children paint above earlier ones, so
         // trade markers cover the level bars and the spread chart.
         AddChild(spreadChartPanel);
         AddChild(levelsPanel);
         AddChild(tradesPanel);
         AddChild(asksTotalVolume);
         AddChild(bidsTotalVolume);
      }

      public ITrackRange TrackRange
      {
         get { return (ITrackRange)GetValue(TrackRangeProperty); }
         set { SetValue(TrackRangeProperty, value); }
      }

      /// <summary>
      /// The items list backs the visual tree, so AddChild must add to both.
      /// </summary>
      protected override int VisualChildrenCount => items.Count;

      protected override Size MeasureOverride(Size availableSize)
      {
         // Each child gets the whole available size; the children overlap rather than share space.
         foreach (var child in items)
            child.Measure(availableSize);

         return availableSize;
      }

      protected override Size ArrangeOverride(Size finalSize)
      {
         var rect = new Rect(new Point(0, 0), finalSize);
         spreadChartPanel.Arrange(rect);
         levelsPanel.Arrange(rect);
         tradesPanel.Arrange(rect);
         asksTotalVolume.Arrange(rect);
         bidsTotalVolume.Arrange(rect);
         return finalSize;
      }

      protected override Visual GetVisualChild(int index) => items[index];

      protected override void OnRender(DrawingContext dc)
      {
         if (tradesViewModel != null && tradesViewModel.ShowMidline)
         {
            if (localTrackRange?.IsCalculated ?? false)
            {
               // Bottom edge of the mid-price row: top 100, mid 98 and step 1 give (100 - 98 + 1)
               // / 1 = 3, so the line sits at 3 × ItemHeight.
               double middleLevelTop = (double)((localTrackRange.TopValue - localTrackRange.MidValue + localTrackRange.Step) / localTrackRange.Step) * ExTradesDrawers.TextDrawer.ItemHeight;
               dc.DrawLine(ExTradesDrawers.IndicationPen, new Point(0, middleLevelTop), new Point(DesiredSize.Width, middleLevelTop));
            }
         }
      }

      private static void UpdateDrawer(DependencyObject d, DependencyPropertyChangedEventArgs e)
      {
         var tradesControl = d as ExTradesControl;
         ExTradesDrawers.TextDrawer.FontFamily = tradesControl.FontFamily;
         ExTradesDrawers.TextDrawer.FontSize = tradesControl.FontSize;
      }

      private static void OnTrackRangeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
      {
         ((ExTradesControl)d).SetLocalTrackRange(e.NewValue as ITrackRange);
      }

      private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
      {
         // Updates from the previous view model are detached before any new subscription is made.
         updateSubscriptions?.Dispose();

         if (e.NewValue is TradesViewModel tradesViewModel)
         {
            this.tradesViewModel = tradesViewModel;
            this.updateSubscriptions = new DisposableToken()
               .Attach(tradesViewModel.SubscribeTrackRangeChange(TrackRangeChangeHandler))
               .Attach(tradesViewModel.SubscribeMidlineChange(MidlineChangeHandler))
               .Attach(tradesViewModel.TradeItemsUpdater.SubscribeUpdate(tradesPanel.UpdateData))
               .Attach(tradesViewModel.TradeLevelsUpdater.SubscribeUpdate(TradeLevelsHandler))
               .Attach(tradesViewModel.SpreadChartUpdater.SubscribeUpdate(spreadChartPanel.UpdateData));
         }
      }

      private void AddChild(UIElement child)
      {
         items.Add(child);
         AddVisualChild(child);
      }

      private void TradeLevelsHandler(TradeLevelsCollection levels)
      {
         // Totals are refreshed only when there is a non-zero maximum to scale against; the level
         // bars are updated in any case. Asks of 30 with a maximum of 120 give a fraction of 0.25.
         if (levels.MaxTotalVolume != decimal.Zero)
         {
            double askVolumePercentage = (double)(levels.TotalAsksVolume / levels.MaxTotalVolume);
            // The F format takes its number of decimal digits from the collection's
            // NumberFormatInfo.
            asksTotalVolume.Update(levels.ShowTotalVolumes, string.Format(levels.NumberFormatInfo, "{0:F}", levels.TotalAsksVolume), askVolumePercentage);

            double bidVolumePercentage = (double)(levels.TotalBidsVolume / levels.MaxTotalVolume);
            bidsTotalVolume.Update(levels.ShowTotalVolumes, string.Format(levels.NumberFormatInfo, "{0:F}", levels.TotalBidsVolume), bidVolumePercentage);
         }

         levelsPanel.UpdateData(levels);
      }

      private void TrackRangeChangeHandler()
      {
         if (TrackRange == null)
         {
            return;
         }

         // useDomTrackRange holds when the row count equals the bound range's count; when that
         // flag flips, the local range is rebuilt as a scaled copy.
         if (FieldHelper.SetValue(ref useDomTrackRange, levelsCount == TrackRange.Count))
         {
            SetLocalTrackRange(TrackRange.ScaleTo(levelsCount));
         }

         // Following the bound range needs only a repaint.
         if (useDomTrackRange)
         {
            InvalidateVisual();
         }
      }

      private void MidlineChangeHandler(decimal midPrice, InclusiveRange priceRange)
      {
         UpdateTrackRange(midPrice, priceRange);
         this.InvalidateVisual();
      }

      private void UpdateTrackRange(decimal midPrice, InclusiveRange priceRange)
      {
         if (TrackRange == null)
         {
            return;
         }

         // Before the first layout there is no height to count rows from, so the bound range is
         // used unchanged.
         if (ActualHeight == 0)
         {
            SetLocalTrackRange(TrackRange);
            return;
         }

         // Rows that fit plus one: height 410 with rows 20 high gives 20 + 1 = 21.
         int rowsCount = (int)(ActualHeight / ExTradesDrawers.TextDrawer.ItemHeight) + 1;
         if (FieldHelper.SetValue(ref levelsCount, rowsCount))
         {
            useDomTrackRange = levelsCount == TrackRange.Count;
            SetLocalTrackRange(TrackRange.ScaleTo(levelsCount));
         }
         else if (!useDomTrackRange && midPrice != 0)
         {
            // In this branch the control keeps its own scaled range and recentres it on each
            // non-zero mid price, first resetting the range when its step differs from the bound
            // range's.
            if (TrackRange.Step != localTrackRange.Step)
            {
               localTrackRange.SetRange(priceRange);
            }

            localTrackRange.SetValue(midPrice);
         }
      }

      private void SetLocalTrackRange(ITrackRange trackRange)
      {
         // The cast yields null for any ITrackRange that is not a TrackRange; the panels' measure
         // and arrange then do nothing.
         localTrackRange = trackRange as TrackRange;
         spreadChartPanel.TrackRange = localTrackRange;
         levelsPanel.TrackRange = localTrackRange;
         tradesPanel.TrackRange = localTrackRange;
      }
   }
}
