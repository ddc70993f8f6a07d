/*
 * Draws a single cluster column with five child elements: grid, candle, fill options, labels and
 * footer. UpdateData pushes each settings section to its child on the first call or when the
 * updater flags a change. It then loads the cluster at ClusterIndex and feeds every child.
 * Measuring sizes the candle and fill options first, and their combined width sets the width for
 * the others. Arranging places all children 2 pixels in from the left, with fill options just
 * right of the candle and the footer at the bottom.
 */
using System.Windows;
using System.Windows.Media;
using WelteZa.Common;
using WelteZa.Processing.Clusters.Settings.WPF;

namespace WelteZa.Processing.Clusters.WPF
{
	internal class ExCluster : ExPanelBase<UIElement>
	{
		internal const int MinWidth = 25;

		private readonly ExClusterGrid grid = new();
		private readonly ExClusterLabelsPanel labels = new();
		private readonly ExClusterFillOptionsPanel fillOptions = new();
		private readonly ExClusterCandle candle = new();
		private readonly ExClusterFooter footer = new();

		private int clusterIndex;
		private ClusterSettings settings;
		private bool showGridLines = true;
		private double columnWidth = 65;

		public ExCluster()
		{
			AddChild(grid);
			AddChild(candle);
			AddChild(fillOptions);
			AddChild(labels);
			AddChild(footer);
		}

		internal bool ShowGridLines
		{
			get => showGridLines;
			set => FieldHelper.SetValue(ref showGridLines, value, InvalidateVisual);
		}

		internal double ColumnWidth
		{
			get => columnWidth;
			set => FieldHelper.SetValue(ref columnWidth, value, InvalidateMeasure);
		}

		internal int ClusterIndex
		{
			get => clusterIndex;
			set => clusterIndex = value;
		}

		internal void UpdateData(IClusterUpdater data)
		{
			// Settings are still null only before the first call, which forces all four sections
			// to be pushed whatever the flags say.
			var firstUpdate = settings is null;
			settings = data.Settings;

			if (data.CommonSettingsChanged | firstUpdate)
			{
				grid.UpdateSettings(settings.CommonSettings);
			}

			if (data.LabelsSettingsChanged | firstUpdate)
			{
				labels.UpdateSettings(settings.LabelsSettings);
			}

			if (data.VolumesSettingsChanged | firstUpdate)
			{
				// Volume settings go to the labels panel as well.
				labels.UpdateSettings(settings.VolumesSettings);
			}

			if (data.FillOptionsSettingsChanged | firstUpdate)
			{
				fillOptions.UpdateSettings(settings.FillOptionsSettings);
			}

			// Keeps the left grid line in step with the settings.
			FieldHelper.SetValue(ref showGridLines, data.Settings.CommonSettings.ShowGridLines, InvalidateVisual);

			// Must come before the child updates, which read the cluster it loads.
			data.LoadCluster(clusterIndex);

			grid.UpdateData(data);
			candle.UpdateData(data);
			fillOptions.UpdateData(data);
			labels.UpdateData(data);
			FootersAccessor.UpdateTarget(footer, data.Cluster);
		}

		internal void UpdateFontSize()
		{
			labels.InvalidateMeasure();
			footer.InvalidateMeasure();
		}

		protected override void OnRender(DrawingContext dc)
		{
			if (showGridLines)
			{
				dc.DrawLine(
					ExClustersDrawers.GridPen,
					new(0, 0),
					new(0, RenderSize.Height));
			}
		}

		protected override Size MeasureCore(Size availableSize)
		{
			var sizeMeasure = new Size(0, availableSize.Height);

			fillOptions.ColumnWidth = columnWidth;

			// Fill options get the full available size, while the candle is measured with zero
			// width.
			fillOptions.Measure(availableSize);
			candle.Measure(sizeMeasure);

			// Example: candle 10 wide and fill options 40 give 10 + 1 + 40 = 51; the 1 matches the
			// gap left in ArrangeCore.
			sizeMeasure.Width = candle.DesiredSize.Width + 1 + fillOptions.DesiredSize.Width;

			grid.Measure(sizeMeasure);
			footer.Measure(sizeMeasure);
			labels.Measure(sizeMeasure);

			// With the numbers above, the returned width is 55.
			sizeMeasure.Width += 4;

			return sizeMeasure;
		}

		protected override void ArrangeCore(Rect finalRect)
		{
			base.ArrangeCore(finalRect);

			var gridRect = new Rect(2, 0, finalRect.Width, finalRect.Height);
			grid.Arrange(gridRect);

			var footerRect = new Rect(2, finalRect.Height - footer.DesiredSize.Height, finalRect.Width, footer.DesiredSize.Height);
			footer.Arrange(footerRect);

			// Clamps to zero when the footer is taller than the panel; otherwise a 300-high panel
			// with a 20-high footer gives labels 280.
			var labelsHeight = footer.DesiredSize.Height > finalRect.Height ? 0 : finalRect.Height - footer.DesiredSize.Height;
			var labelsRect = new Rect(2, 0, finalRect.Width, labelsHeight);
			labels.Arrange(labelsRect);

			var candleRect = new Rect(2, 0, candle.DesiredSize.Width, candle.DesiredSize.Height);
			candle.Arrange(candleRect);

			var fillOptionsRect = candleRect;

			// Fill options share the candle's top and height and start 1 pixel past its right
			// edge.
			fillOptionsRect.X += candleRect.Width + 1;
			fillOptionsRect.Width = fillOptions.DesiredSize.Width;

			fillOptions.Arrange(fillOptionsRect);
		}
	}
}
