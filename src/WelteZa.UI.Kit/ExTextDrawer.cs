/*
 * Measures and draws single-line text with one shared font, size, margin and default brush. Every
 * draw or width call builds a new FormattedText from the current settings, so a change applies to
 * the next call. ItemHeight gives the pitch for stacking rows.
 */
using System.Globalization;
using System.Windows;
using System.Windows.Media;

namespace WelteZa.UI.Kit
{
    /// <summary>
    /// Draws and measures one-line texts with a shared font; rows are the font's line height plus
    /// the item margin.
    /// </summary>
    public class ExTextDrawer
    {
        private FontFamily fontFamily = SystemFonts.MessageFontFamily;
        private Typeface typeface = new(SystemFonts.MessageFontFamily, FontStyles.Normal, FontWeights.Normal, FontStretches.Normal);

        public FontFamily FontFamily
        {
            get => fontFamily;
            // Format reads the typeface, not the family, so the typeface is rebuilt here. Both
            // start as the system message font.
            set
            {
                fontFamily = value;
                typeface = new Typeface(value, FontStyles.Normal, FontWeights.Normal, FontStretches.Normal);
            }
        }

        public double FontSize { get; set; } = 12;

        public Thickness ItemMargin { get; set; }

        public Brush Foreground { get; set; } = Brushes.Black;

        /// <summary>
        /// LineSpacing is in em units. A family spacing of 1.2 at size 12 gives 14.4, and a margin
        /// of 2 top and bottom then makes ItemHeight 18.4.
        /// </summary>
        public double FontHeight => fontFamily.LineSpacing * FontSize;

        public double ItemHeight => FontHeight + ItemMargin.Top + ItemMargin.Bottom;

        public double GetTextWidth(string text) => Format(text, Foreground).WidthIncludingTrailingWhitespace;

        public void DrawText(Point origin, string text, DrawingContext dc) => DrawText(origin, text, Foreground, dc);

        public void DrawText(Point origin, string text, Brush brush, DrawingContext dc) => dc.DrawText(Format(text, brush), origin);

        /// <summary>
        /// Draws the text so that it ends at the point's X.
        /// </summary>
        public void DrawTextToLeft(Point origin, string text, DrawingContext dc) => DrawTextToLeft(origin, text, Foreground, dc);

        public void DrawTextToLeft(Point origin, string text, Brush brush, DrawingContext dc)
        {
            var formatted = Format(text, brush);
            // Trailing spaces count in the width. With X at 100 and a width of 30, the text starts
            // at 70 and its spaces end at 100.
            dc.DrawText(formatted, new Point(origin.X - formatted.WidthIncludingTrailingWhitespace, origin.Y));
        }

        private FormattedText Format(string text, Brush brush)
            => new(text ?? string.Empty, CultureInfo.CurrentUICulture, FlowDirection.LeftToRight, typeface, FontSize, brush, 1.0);
    }
}
