/*
 * Gathers the brushes and pens that cluster drawing uses into one control, whose values come from
 * the theme style. The static constructor sets the default style key and then builds the shared
 * Instance. The instance constructor assigns the style that is looked up by type, and only then
 * builds four pens from the styled brushes. Each brush property passes through FreezeBrush on
 * every assignment, so a read returns either the coerced brush or the property's default.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using WelteZa.UI.Kit;

namespace WelteZa.Processing.Clusters.WPF
{
	/// <summary>
	/// Holds the themed brushes and pens for cluster drawing. Brushes come from the control's
	/// default style and are frozen on assignment.
	/// </summary>
	public class ExBrushes : Control
	{
		/// <summary>
		/// Every brush property coerces through FreezeBrush, so stored brushes are frozen and can
		/// be shared across render threads.
		/// </summary>
		public static readonly DependencyProperty TextForegroundProperty = DependencyProperty.Register(
			nameof(TextForeground),
			typeof(Brush),
			typeof(ExBrushes),
			new PropertyMetadata(Brushes.Gray, null, FreezeBrush));

		/// <summary>
		/// The metadata defaults, such as Black here, apply only where the style sets no value or
		/// where FreezeBrush refuses the value it was given.
		/// </summary>
		public static readonly DependencyProperty FooterBackgroundProperty = DependencyProperty.Register(
			nameof(FooterBackground),
			typeof(Brush),
			typeof(ExBrushes),
			new PropertyMetadata(Brushes.Black, null, FreezeBrush));

		public static readonly DependencyProperty TextBackgroundProperty = DependencyProperty.Register(
			nameof(TextBackground),
			typeof(Brush),
			typeof(ExBrushes),
			new PropertyMetadata(Brushes.Black, null, FreezeBrush));

		public static readonly DependencyProperty PanelsBackgroundProperty = DependencyProperty.Register(
			nameof(PanelsBackground),
			typeof(Brush),
			typeof(ExBrushes),
			new PropertyMetadata(Brushes.Black, null, FreezeBrush));

		public static readonly DependencyProperty PanelsBorderBrushProperty = DependencyProperty.Register(
			nameof(PanelsBorderBrush),
			typeof(Brush),
			typeof(ExBrushes),
			new PropertyMetadata(Brushes.Black, null, FreezeBrush));

		public static readonly DependencyProperty PanelsOpacityBackgroundProperty = DependencyProperty.Register(
			nameof(PanelsOpacityBackground),
			typeof(Brush),
			typeof(ExBrushes),
			new PropertyMetadata(Brushes.Yellow, null, FreezeBrush));

		public static readonly DependencyProperty ScaleBuyBrushProperty = DependencyProperty.Register(
			nameof(ScaleBuyBrush),
			typeof(Brush),
			typeof(ExBrushes),
			new PropertyMetadata(Brushes.Green, null, FreezeBrush));

		public static readonly DependencyProperty ScaleSellBrushProperty = DependencyProperty.Register(
			nameof(ScaleSellBrush),
			typeof(Brush),
			typeof(ExBrushes),
			new PropertyMetadata(Brushes.Red, null, FreezeBrush));

		public static readonly DependencyProperty ScaleNeutralBrushProperty = DependencyProperty.Register(
			nameof(ScaleNeutralBrush),
			typeof(Brush),
			typeof(ExBrushes),
			new PropertyMetadata(Brushes.DarkGray, null, FreezeBrush));

		public static readonly DependencyProperty VolumeBuyBrushProperty = DependencyProperty.Register(
			nameof(VolumeBuyBrush),
			typeof(Brush),
			typeof(ExBrushes),
			new PropertyMetadata(Brushes.Green, null, FreezeBrush));

		public static readonly DependencyProperty VolumeSellBrushProperty = DependencyProperty.Register(
			nameof(VolumeSellBrush),
			typeof(Brush),
			typeof(ExBrushes),
			new PropertyMetadata(Brushes.Red, null, FreezeBrush));

		public static readonly DependencyProperty VolumeNeutralBrushProperty = DependencyProperty.Register(
			nameof(VolumeNeutralBrush),
			typeof(Brush),
			typeof(ExBrushes),
			new PropertyMetadata(Brushes.DarkGray, null, FreezeBrush));

		public static readonly DependencyProperty GridBrushProperty = DependencyProperty.Register(
			nameof(GridBrush),
			typeof(Brush),
			typeof(ExBrushes),
			new PropertyMetadata(Brushes.DarkGray, null, FreezeBrush));

		static ExBrushes()
		{
			// Points the default style key at this type, so that WPF's own style lookup for the
			// control uses the style kept in the assembly's theme dictionary.
			DefaultStyleKeyProperty.OverrideMetadata(typeof(ExBrushes), new FrameworkPropertyMetadata(typeof(ExBrushes)));
			// Instance is created after the key override, so it is built with the key already in
			// place; the static constructor runs once, on first use of the type.
			Instance = new ExBrushes();
		}

		/// <summary>
		/// The style is applied before the pens are built, so the pens take the styled brushes
		/// rather than the metadata defaults.
		/// </summary>
		public ExBrushes()
		{
			// FindResource uses the type as the key and throws if no style is found. Setting Style
			// here, inside the constructor, makes the brush getters below return the styled
			// brushes at once.
			Style = (Style)FindResource(typeof(ExBrushes));

			// Pens are created once here and hold the brushes of that moment; later changes to a
			// brush property don't rebuild them.
			GridPen = new Pen(GridBrush, .1d);
			// Panel borders are drawn 2 units wide, while grid lines use a hairline thickness of
			// .1.
			PanesBorderPen = new Pen(PanelsBorderBrush, 2d);
			// The panes' background also gets a pen of width 2, built from the panel background
			// brush.
			PanesBackgroundPen = new Pen(PanelsBackground, 2d);
			// Cell borders use the text foreground brush, not a border brush of their own, so
			// changing the text colour in the style changes them too.
			CellsBorderPen = new Pen(TextForeground, .1);
		}

		/// <summary>
		/// Get-only, so the single instance created in the static constructor cannot be replaced;
		/// the public constructor still allows other instances.
		/// </summary>
		public static ExBrushes Instance { get; }

		/// <summary>
		/// Each wrapper reads the effective value, which has already passed FreezeBrush, or the
		/// default when the value was refused.
		/// </summary>
		public Brush TextForeground
		{
			get => (Brush)GetValue(TextForegroundProperty);
			set => SetValue(TextForegroundProperty, value);
		}

		public Brush TextBackground
		{
			get => (Brush)GetValue(TextBackgroundProperty);
			set => SetValue(TextBackgroundProperty, value);
		}

		public Brush FooterBackground
		{
			get => (Brush)GetValue(FooterBackgroundProperty);
			set => SetValue(FooterBackgroundProperty, value);
		}

		#region Scale Brushes

		public Brush ScaleBuyBrush
		{
			get => (Brush)GetValue(ScaleBuyBrushProperty);
			set => SetValue(ScaleBuyBrushProperty, value);
		}

		public Brush ScaleSellBrush
		{
			get => (Brush)GetValue(ScaleSellBrushProperty);
			set => SetValue(ScaleSellBrushProperty, value);
		}

		public Brush ScaleNeutralBrush

		{
			get => (Brush)GetValue(ScaleNeutralBrushProperty);
			set => SetValue(ScaleNeutralBrushProperty, value);
		}

		#endregion

		#region Volume Brushes

		public Brush VolumeBuyBrush
		{
			get => (Brush)GetValue(VolumeBuyBrushProperty);
			set => SetValue(VolumeBuyBrushProperty, value);
		}

		public Brush VolumeSellBrush
		{
			get => (Brush)GetValue(VolumeSellBrushProperty);
			set => SetValue(VolumeSellBrushProperty, value);
		}

		public Brush VolumeNeutralBrush
		{
			get => (Brush)GetValue(VolumeNeutralBrushProperty);
			set => SetValue(VolumeNeutralBrushProperty, value);
		}

		#endregion

		public Brush PanelsBackground
		{
			get => (Brush)GetValue(PanelsBackgroundProperty);
			set => SetValue(PanelsBackgroundProperty, value);
		}

		public Brush PanelsBorderBrush
		{
			get => (Brush)GetValue(PanelsBorderBrushProperty);
			set => SetValue(PanelsBorderBrushProperty, value);
		}

		public Brush PanelsOpacityBackground
		{
			get => (Brush)GetValue(PanelsOpacityBackgroundProperty);
			set => SetValue(PanelsOpacityBackgroundProperty, value);
		}

		#region Grid

		public Brush GridBrush
		{
			get => (Brush)GetValue(GridBrushProperty);
			set => SetValue(GridBrushProperty, value);
		}

		#endregion

		#region Pens

		/// <summary>
		/// The setters are private and are called only from the constructor, so each pen stays the
		/// one built there.
		/// </summary>
		public Pen PanesBorderPen { get; private set; }

		public Pen GridPen { get; private set; }

		public Pen PanesBackgroundPen { get; private set; }

		public Pen CellsBorderPen { get; private set; }

		#endregion

		/// <summary>
		/// A value that isn't a Brush becomes UnsetValue, so the property falls back to its
		/// default.
		/// </summary>
		private static object FreezeBrush(DependencyObject d, object baseValue)
		{
			// Null is not a Brush either, so setting a property to null also resets it to its
			// metadata default, for example Gray for TextForeground.
			return baseValue is Brush brush ? BrushesFreezeCollection.Freeze(brush) : DependencyProperty.UnsetValue;
		}
	}
}
