/*
 * Holds the state a cluster view reads while drawing: the shared model, the settings, the
 * currently loaded cluster and a track range of price levels. The model, settings and DOM track
 * range arrive through separate setters in any order. Each setter rechecks readiness, which needs
 * all three plus a track range with nonzero top value, step and count. Change handlers on four
 * settings sections raise flags that stay set until ResumeSettings clears them. A local range,
 * scaled from the DOM range to the requested level count, drives GetLevels. When that count
 * differs from the DOM range's count, order-book updates move the local range. EnterLock and
 * ExitLock take a Monitor on the settings token.
 */
using System;
using System.Collections.Generic;
using WelteZa.Common;
using WelteZa.Connectors.Common;

namespace WelteZa.Processing.Clusters.WPF
{
	internal class ClusterUpdater : IClusterUpdater
	{
		private readonly DisposableToken settingsHandler = new(true);
		private IClusterSuite model;
		private bool isReady;
		private Settings.WPF.ClusterSettings settings;
		private ICluster cluster;
		private bool useDomTrackRange = true;
		private ITrackRange domTrackRange;
		private TrackRange localTrackRange;
		private int levelsCount;

		public bool IsReady
		{
			get
			{
				// Only a true result is cached; while not ready, every read runs the full check
				// again.
				if (!isReady)
				{
					return isReady = CheckIsReady();
				}

				return isReady;
			}
		}

		public ICluster Cluster => cluster;

		public Settings.WPF.ClusterSettings Settings => settings;

		public bool CommonSettingsChanged { get; private set; }

		public bool LabelsSettingsChanged { get; private set; }

		public bool VolumesSettingsChanged { get; private set; }

		public bool FillOptionsSettingsChanged { get; private set; }

		public ITrackRange TrackRange => localTrackRange;

		public int ClustersCount => model.ClustersCount;

		public void Dispose()
			=> settingsHandler.Dispose();

		public void EnterLock()
			=> System.Threading.Monitor.Enter(settingsHandler);

		public void ExitLock()
			=> System.Threading.Monitor.Exit(settingsHandler);

		public void LoadCluster(int clusterIndex)
		{
			// Indexes count back from the end of the model: with 5 clusters, index 0 loads model
			// entry 4 and index 4 loads entry 0.
			var modelIndex = model.ClustersCount - clusterIndex - 1;
			cluster = model[modelIndex];
		}

		public IEnumerable<IClusterLevel> GetLevels()
		{
			if (cluster is null)
			{
				// With no cluster loaded, one null is yielded per level, so callers still get as
				// many items as the range has.
				foreach (var _ in localTrackRange)
				{
					yield return null!;
				}
			}
			else
			{
				foreach (var level in localTrackRange)
				{
					yield return cluster.Levels[level];
				}
			}
		}

		public void SetLevelsCount(int levels)
		{
			if (levels == 0)
			{
				// Zero means use the DOM range's full level count.
				levels = domTrackRange.Count;
			}

			if (FieldHelper.SetValue(ref levelsCount, levels))
			{
				// When the counts match, the local range tracks the DOM range and OrderBookUpdate
				// does nothing.
				useDomTrackRange = domTrackRange.Count == levelsCount;
				localTrackRange = (TrackRange)domTrackRange.ScaleTo(levelsCount);
			}
		}

		public void ResumeSettings()
		{
			CommonSettingsChanged = false;
			LabelsSettingsChanged = false;
			VolumesSettingsChanged = false;
			FillOptionsSettingsChanged = false;
		}

		internal void SetSettings(Settings.WPF.ClusterSettings settings)
		{
			this.settings = settings;

			// Drops the handlers attached to earlier settings before attaching to the new
			// sections.
			settingsHandler.Dispose();

			settingsHandler.Attach(settings.CommonSettings.AddChangedHandler(x => CommonSettingsChanged = true));
			settingsHandler.Attach(settings.LabelsSettings.AddChangedHandler(x => LabelsSettingsChanged = true));
			settingsHandler.Attach(settings.VolumesSettings.AddChangedHandler(x => VolumesSettingsChanged = true));
			settingsHandler.Attach(settings.FillOptionsSettings.AddChangedHandler(x => FillOptionsSettingsChanged = true));

			CheckIsReady();
		}

		internal void SetTrackRange(ITrackRange trackRange)
		{
			domTrackRange = trackRange;
			CheckIsReady();

			trackRange.Changed(OnTrackRangeChanged);
		}

		internal void SetModel(IClusterSuite model)
		{
			this.model = model;
			CheckIsReady();
		}

		internal void OrderBookUpdate(IOrderBook orderBook)
		{
			if (useDomTrackRange)
			{
				return;
			}

			// Example: DOM step 0.5 and book increment 0.1 give 5, so the book is aggregated into
			// buckets of 5 increments; the int cast truncates, so 2.5 becomes 2.
			var multiplicator = domTrackRange.Step / orderBook.PriceRange.Increment;
			var domOrderBook = orderBook.Aggregate((int)multiplicator);

			if (domTrackRange.Step != localTrackRange.Step)
			{
				// The range is reset to the aggregated book's bounds only when the two steps
				// differ; the mid price is then applied in every case.
				localTrackRange.SetRange(domOrderBook.PriceRange);
			}

			localTrackRange.SetValue(domOrderBook.MidPrice);
		}

		private void OnTrackRangeChanged()
		{
			// Rebuilds the local range only when the match between level count and DOM count
			// flips.
			if (FieldHelper.SetValue(ref useDomTrackRange, levelsCount == domTrackRange.Count))
			{
				localTrackRange = (TrackRange)domTrackRange.ScaleTo(levelsCount);
			}
		}

		private bool CheckIsReady()
		{
			if (model is null)
			{
				return false;
			}

			if (settings is null)
			{
				return false;
			}

			if (domTrackRange is null)
			{
				return false;
			}

			if (domTrackRange.TopValue == decimal.Zero)
			{
				return false;
			}

			if (domTrackRange.Step == decimal.Zero)
			{
				return false;
			}

			if (domTrackRange.Count == 0)
			{
				return false;
			}

			return true;
		}
	}
}
