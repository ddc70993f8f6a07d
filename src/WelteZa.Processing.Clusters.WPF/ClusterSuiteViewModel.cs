/*
 * Feeds a live trade and order-book stream into a cluster model and a ClusterUpdater that share
 * that model from construction. Each aggregated trade becomes a ClusterData entry queued in the
 * model. Once the track range reports it is calculated, each trade also sets the model's level
 * step and recalculates it. Order-book snapshots go straight to the updater. Basis changes are
 * made under the updater's lock, and grid size is written into the updater's common settings
 * section whenever settings exist.
 */
using WelteZa.Common;
using WelteZa.Common.Settings;
using WelteZa.Connectors.Manager.WPF;
using WelteZa.Connectors.Common;
using System;
using System.Runtime.CompilerServices;
using WelteZa.Processing.Clusters.Settings.WPF;

namespace WelteZa.Processing.Clusters.WPF
{
	public class ClusterSuiteViewModel : InstrumentViewModel, IHasSettings
	{
		private double fontSize;
		private ITrackRange? trackRange;
		private int gridSize;
		private readonly ClusterUpdater updater = new();
		private readonly IClusterSuite model = new ClusterSuite();

		public ClusterSuiteViewModel()
		{
			updater.SetModel(model);
		}

		public override void Dispose()
		{
			updater.Dispose();
			base.Dispose();
		}

		public ITrackRange? TrackRange
		{
			// The getter returns the updater's local range, not the field the setter stores;
			// Subscribe reads that field to decide when to recalculate.
			get => updater.TrackRange;
			set
			{
				trackRange = value;
				updater.SetTrackRange(value!);
			}
		}

		public double FontSize
		{
			get => fontSize;
			set => SetProperty(ref fontSize, value);
		}

		public int GridSize
		{
			get => gridSize;
			set
			{
				if (gridSize != value)
				{
					gridSize = value;
					if (updater.Settings != null)
					{
						var section = updater.Settings.CommonSettings;
						// Any grid size above zero turns grid lines on: 10 shows lines, 0 or a
						// negative value hides them.
						section.ShowGridLines = gridSize > 0;
						section.GridSize = gridSize;
					}
				}
			}
		}

		public void SetBasis(ClusterBasis basisType, decimal basisValue)
		{
			// The try/finally releases the updater's monitor even if creating or applying the
			// basis throws.
			updater.EnterLock();
			try
			{
				var basis = ClusterBasisFactory.Create(basisType, basisValue);
				model.SetBasis(basis);
			}
			finally
			{
				updater.ExitLock();
			}
		}

		internal IClusterUpdater Updater => updater;

		public void SetSettings(CommonSettings section)
		{
			// The current grid size is copied into the section before the updater gets it, so a
			// GridSize set before any settings existed still takes effect.
			var clusterSection = section.GetOrCreate<Settings.WPF.ClusterSettings>();
			var commonSection = clusterSection.CommonSettings;
			commonSection.ShowGridLines = gridSize > 0;
			commonSection.GridSize = gridSize;

			updater.SetSettings(clusterSection);
		}

		/// <summary>
		/// The returned token owns both feed subscriptions.
		/// </summary>
		protected override IDisposable Subscribe() => new DisposableToken(false)
			.Attach(Consumer.SubscribeAggTrades(tick =>
			{
				var data = new ClusterData(tick.Price, tick.Quantity, tick.EventTime, tick.BuySell == OrderSide.Buy);
				model.Enqueue(data);

				if (trackRange != null && trackRange.IsCalculated)
				{
					model.SetLevelStep(trackRange.Step);
					model.Calculate();
				}
			}))
			.Attach(Consumer.SubscribeOrderBook(x => updater.OrderBookUpdate(x)));
	}
}
