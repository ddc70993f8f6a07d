/*
 * Provides shared drawing resources for the cluster elements: three text drawers, plus brushes and
 * pens read from a single ExBrushes instance. The static constructor creates that instance and the
 * drawers, and gives each drawer the text foreground brush. Each brush or pen property reads
 * through to the shared instance on every access instead of holding its own copy. ExCluster, for
 * example, draws its left grid line with GridPen.
 */
using System.Windows.Media;
using WelteZa.UI.Kit;

namespace WelteZa.Processing.Clusters.WPF
{
	internal static class ExClustersDrawers
	{
		public const int BorderInterval1 = 1;
		public const int BorderInterval2 = 2;
		public const int BorderInterval3 = 3;

		/// <summary>
		/// One instance backs every brush and pen property below.
		/// </summary>
		private static readonly ExBrushes Values;

		static ExClustersDrawers()
		{
			// Must be assigned before the drawers' foregrounds are set, since TextForeground reads
			// from it.
			Values = new ExBrushes();
			LabelsDrawer = new ExTextDrawer();
			FillOptionsDrawer = new ExTextDrawer();
			FooterDrawer = new ExTextDrawer();

			// All three drawers start with the same text brush.
			LabelsDrawer.Foreground = TextForeground;
			FillOptionsDrawer.Foreground = TextForeground;
			FooterDrawer.Foreground = TextForeground;
		}

		#region Objects

		/// <summary>
		/// Текстовый отрисовщик для набора ячеек
		/// </summary>
		public static ExTextDrawer LabelsDrawer { get; }

		/// <summary>
		/// Текстовый отрисовщик для блока заливки
		/// </summary>
		public static ExTextDrawer FillOptionsDrawer { get; }

		/// <summary>
		/// Текстовый отрисовщик для подвала кластера
		/// </summary>
		public static ExTextDrawer FooterDrawer { get; }

		#endregion

		public static Brush TextForeground => Values.TextForeground;

		public static Brush TextBackground => Values.TextBackground;

		public static Brush FooterBackground => Values.FooterBackground;

		#region Scale Brushes

		public static Brush ScaleBuyBrush => Values.ScaleBuyBrush;

		public static Brush ScaleSellBrush => Values.ScaleSellBrush;

		public static Brush ScaleNeutralBrush => Values.ScaleNeutralBrush;

		#endregion

		#region Volume Brushes

		public static Brush VolumeBuyBrush => Values.VolumeBuyBrush;

		public static Brush VolumeSellBrush => Values.VolumeSellBrush;

		public static Brush VolumeNeutralBrush => Values.VolumeNeutralBrush;

		#endregion

		public static Brush PanelsBackground => Values.PanelsBackground;

		public static Brush PanelsBorderBrush => Values.PanelsBorderBrush;

		public static Brush PanelsOpacityBackground => Values.PanelsOpacityBackground;

		#region Pens

		public static Pen PanesBorderPen => Values.PanesBorderPen;

		/// <summary>
		/// ExCluster draws its left vertical grid line with this pen.
		/// </summary>
		public static Pen GridPen => Values.GridPen;

		public static Pen PanesBackgroundPen => Values.PanesBackgroundPen;

		public static Pen CellsBorderPen => Values.CellsBorderPen;

		#endregion
	}
}
