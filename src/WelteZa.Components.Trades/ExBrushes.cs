/*
 * Holds the brushes and pens that the trades controls draw with, as an element whose dependency
 * properties a theme style can set. The static constructor points the default style key at this
 * type, so the theme dictionary in this assembly supplies the style. The instance constructor then
 * looks that style up and applies it before it builds pens from four of the twelve brushes. Every
 * brush property shares one coerce callback, so a brush that is set, whether in code or by the
 * style, passes through BrushesFreezeCollection before it becomes the effective value.
 */
using WelteZa.UI.Kit;
using System.Windows;
using System.Windows.Media;

namespace WelteZa.Components.Trades
{
    /// <summary>
    /// Brushes and pens for the trades controls, styled from the theme resource keyed by this type.
    /// Every brush is frozen by the coerce callback.
    /// </summary>
    public class ExBrushes: FrameworkElement
    {
        static ExBrushes()
        {
            // Without this override the element would keep FrameworkElement's default style key,
            // and the ThemeInfo entry for the source assembly would never be searched for an
            // ExBrushes style.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ExBrushes), new FrameworkPropertyMetadata(typeof(ExBrushes)));
        }

        /// <summary>
        /// FindResource throws when no resource is keyed by this type, so an instance can only be
        /// built once the theme dictionary that holds the ExBrushes style is reachable.
        /// </summary>
        public ExBrushes()
        {
            // The style is applied before the pens are built, so the pens take the themed brushes
            // and not the registered defaults.
            this.Style = (Style)this.FindResource(typeof(ExBrushes));
            // The pens are created once and get-only, so a brush changed later does not reach
            // them.
            this.GridPen = new Pen(this.IndicationBrush, 0.1);
            // This pen and GridPen share IndicationBrush at widths of 1 and 0.1, so one themed
            // brush colours both the grid and the indication lines.
            this.IndicationPen = new Pen(this.IndicationBrush, 1);
            this.ConnectorLinePen = new Pen(this.ConnectorLineBrush, 0.5);
            this.SpreadChartAskPen = new Pen(this.SpreadChartAskBrush, 1);
            this.SpreadChartBidPen = new Pen(this.SpreadChartBidBrush, 1);
        }

        /// <summary>
        /// Each brush property is registered the same way: a default colour, no change callback,
        /// and FreezeBrush as the coerce callback. A new brush property needs the same metadata to
        /// go through the same coercion.
        /// </summary>
        public static readonly DependencyProperty TransparentBrushProperty =
            DependencyProperty.Register(
                nameof(TransparentBrush),
                typeof(Brush),
                typeof(ExBrushes),
                new PropertyMetadata(Brushes.Transparent, null, FreezeBrush));

        /// <summary>
        /// Styles, bindings and XAML set the value through the dependency property and never call
        /// this wrapper, so any extra logic belongs in the callbacks and not here.
        /// </summary>
        public Brush TransparentBrush
        {
            get { return (Brush)GetValue(TransparentBrushProperty); }
            set { SetValue(TransparentBrushProperty, value); }
        }

        public static readonly DependencyProperty TextBrushProperty =
            DependencyProperty.Register(
                nameof(TextBrush),
                typeof(Brush),
                typeof(ExBrushes),
                new PropertyMetadata(Brushes.White, null, FreezeBrush));

        public Brush TextBrush
        {
            get { return (Brush)GetValue(TextBrushProperty); }
            set { SetValue(TextBrushProperty, value); }
        }

        /// <summary>
        /// The default gray reaches ConnectorLinePen, which the constructor builds from this brush
        /// at half a unit wide.
        /// </summary>
        public static readonly DependencyProperty ConnectorLineBrushProperty =
             DependencyProperty.Register(
                 nameof(ConnectorLineBrush),
                 typeof(Brush),
                 typeof(ExBrushes),
                 new PropertyMetadata(Brushes.Gray, null, FreezeBrush));

        public Brush ConnectorLineBrush
        {
            get { return (Brush)GetValue(ConnectorLineBrushProperty); }
            set { SetValue(ConnectorLineBrushProperty, value); }
        }

        /// <summary>
        /// The red default is shared by two pens, IndicationPen and GridPen.
        /// </summary>
        public static readonly DependencyProperty IndicationBrushProperty =
             DependencyProperty.Register(
                 nameof(IndicationBrush),
                 typeof(Brush),
                 typeof(ExBrushes),
                 new PropertyMetadata(Brushes.Red, null, FreezeBrush));

        public Brush IndicationBrush
        {
            get { return (Brush)GetValue(IndicationBrushProperty); }
            set { SetValue(IndicationBrushProperty, value); }
        }

        /// <summary>
        /// The ask-side brushes use reds and pinks by default and the bid-side brushes mirror them
        /// in greens, one for one: trade, volume indicator, total volume and spread chart.
        /// </summary>
        public static readonly DependencyProperty AskTradeBrushProperty =
             DependencyProperty.Register(
                 nameof(AskTradeBrush),
                 typeof(Brush),
                 typeof(ExBrushes),
                 new PropertyMetadata(Brushes.DarkRed, null, FreezeBrush));

        public Brush AskTradeBrush
        {
            get { return (Brush)GetValue(AskTradeBrushProperty); }
            set { SetValue(AskTradeBrushProperty, value); }
        }

        public static readonly DependencyProperty AskVolumeIndicatorBrushProperty =
             DependencyProperty.Register(
                 nameof(AskVolumeIndicatorBrush),
                 typeof(Brush),
                 typeof(ExBrushes),
                 new PropertyMetadata(Brushes.Red, null, FreezeBrush));

        public Brush AskVolumeIndicatorBrush
        {
            get { return (Brush)GetValue(AskVolumeIndicatorBrushProperty); }
            set { SetValue(AskVolumeIndicatorBrushProperty, value); }
        }

        public static readonly DependencyProperty TotalAskVolumeBrushProperty =
            DependencyProperty.Register(
                 nameof(TotalAskVolumeBrush),
                 typeof(Brush),
                 typeof(ExBrushes),
                 new PropertyMetadata(Brushes.LightPink, null, FreezeBrush));

        public Brush TotalAskVolumeBrush
        {
            get { return (Brush)GetValue(TotalAskVolumeBrushProperty); }
            set { SetValue(TotalAskVolumeBrushProperty, value); }
        }

        /// <summary>
        /// The default matches TotalAskVolumeBrush, but this is its own property, so a theme can
        /// set the two apart. Its value at construction becomes SpreadChartAskPen.
        /// </summary>
        public static readonly DependencyProperty SpreadChartAskBrushProperty =
             DependencyProperty.Register(
                 nameof(SpreadChartAskBrush),
                 typeof(Brush),
                 typeof(ExBrushes),
                 new PropertyMetadata(Brushes.LightPink, null, FreezeBrush));

        public Brush SpreadChartAskBrush
        {
            get { return (Brush)GetValue(SpreadChartAskBrushProperty); }
            set { SetValue(SpreadChartAskBrushProperty, value); }
        }

        public static readonly DependencyProperty BidTradeBrushProperty =
             DependencyProperty.Register(
                 nameof(BidTradeBrush),
                 typeof(Brush),
                 typeof(ExBrushes),
                 new PropertyMetadata(Brushes.DarkGreen, null, FreezeBrush));

        public Brush BidTradeBrush
        {
            get { return (Brush)GetValue(BidTradeBrushProperty); }
            set { SetValue(BidTradeBrushProperty, value); }
        }

        public static readonly DependencyProperty BidVolumeIndicatorBrushProperty =
             DependencyProperty.Register(
                 nameof(BidVolumeIndicatorBrush),
                 typeof(Brush),
                 typeof(ExBrushes),
                 new PropertyMetadata(Brushes.Green, null, FreezeBrush));

        public Brush BidVolumeIndicatorBrush
        {
            get { return (Brush)GetValue(BidVolumeIndicatorBrushProperty); }
            set { SetValue(BidVolumeIndicatorBrushProperty, value); }
        }

        public static readonly DependencyProperty TotalBidVolumeBrushProperty =
            DependencyProperty.Register(
                 nameof(TotalBidVolumeBrush),
                 typeof(Brush),
                 typeof(ExBrushes),
                 new PropertyMetadata(Brushes.LightGreen, null, FreezeBrush));

        public Brush TotalBidVolumeBrush
        {
            get { return (Brush)GetValue(TotalBidVolumeBrushProperty); }
            set { SetValue(TotalBidVolumeBrushProperty, value); }
        }

        /// <summary>
        /// Mirrors SpreadChartAskBrush for the bid side, with the same default as
        /// TotalBidVolumeBrush, and feeds SpreadChartBidPen.
        /// </summary>
        public static readonly DependencyProperty SpreadChartBidBrushProperty =
             DependencyProperty.Register(
                 nameof(SpreadChartBidBrush),
                 typeof(Brush),
                 typeof(ExBrushes),
                 new PropertyMetadata(Brushes.LightGreen, null, FreezeBrush));

        public Brush SpreadChartBidBrush
        {
            get { return (Brush)GetValue(SpreadChartBidBrushProperty); }
            set { SetValue(SpreadChartBidBrushProperty, value); }
        }

        /// <summary>
        /// These pens are assigned only in the constructor and have no setter, so callers share the
        /// same five Pen objects for the element's lifetime.
        /// </summary>
        public Pen IndicationPen { get; }

        public Pen GridPen { get; }

        public Pen ConnectorLinePen { get; }

        public Pen SpreadChartAskPen { get; }

        public Pen SpreadChartBidPen { get; }

        /// <summary>
        /// Coerce callback. It replaces each brush with its frozen form from
        /// BrushesFreezeCollection. A value that is not a brush is coerced to UnsetValue.
        /// </summary>
        private static object FreezeBrush(DependencyObject d, object baseValue)
        {
            // Null fails this pattern, just like a value that is not a brush, so null goes to the
            // UnsetValue branch too.
            if (baseValue is Brush brush)
            {
                // Whatever Freeze returns becomes the effective value, so readers get that object
                // and not necessarily the brush that was set.
                return BrushesFreezeCollection.Freeze(brush);
            }
            // Returning UnsetValue from a coerce callback makes the property system reject the new
            // value, so setting null leaves the previous brush in place.
            return DependencyProperty.UnsetValue;
        }

    }
}
