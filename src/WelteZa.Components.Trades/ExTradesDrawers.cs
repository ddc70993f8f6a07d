/*
 * Holds one shared set of brushes, pens and a text drawer for the trades components, all created
 * once in the static constructor. Every brush and pen property reads from that single ExBrushes
 * instance, so all callers share the same objects.
 */
using System.Windows;
using System.Windows.Media;
using WelteZa.UI.Kit;

namespace WelteZa.Components.Trades
{
    internal static class ExTradesDrawers
    {
        private static readonly ExBrushes Brushes;

        static ExTradesDrawers()
        {
            // Brushes must be created first, because the text drawer takes its foreground from it.
            // Inside this class the name Brushes refers to this field, not to the WPF Brushes
            // class.
            Brushes = new ExBrushes();

            TextDrawer = new ExTextDrawer();
            TextDrawer.Foreground = Brushes.TextBrush;
            // Adds one unit above and below each text item. ItemHeight, which the other components
            // use as their row height, is read from this drawer.
            TextDrawer.ItemMargin = new Thickness(0, 1, 0, 1);
        }

        public static ExTextDrawer TextDrawer { get; }

        public static Brush TransparentBrush => Brushes.TransparentBrush;

        public static Brush TextBrush => Brushes.TextBrush;

        public static Brush ConnectorLineBrush => Brushes.ConnectorLineBrush;

        public static Brush IndicationBrush => Brushes.IndicationBrush;

        public static Brush AskTradeBrush => Brushes.AskTradeBrush;

        public static Brush AskVolumeIndicatorBrush => Brushes.AskVolumeIndicatorBrush;

        public static Brush TotalAskVolumeBrush => Brushes.TotalAskVolumeBrush;

        public static Brush BidTradeBrush => Brushes.BidTradeBrush;

        public static Brush BidVolumeIndicatorBrush => Brushes.BidVolumeIndicatorBrush;

        public static Brush TotalBidVolumeBrush => Brushes.TotalBidVolumeBrush;

        public static Pen IndicationPen => Brushes.IndicationPen;

        public static Pen GridPen => Brushes.GridPen;

        public static Pen ConnectorLinePen => Brushes.ConnectorLinePen;

        public static Pen SpreadChartAskPen => Brushes.SpreadChartAskPen;

        public static Pen SpreadChartBidPen => Brushes.SpreadChartBidPen;
    }
}
