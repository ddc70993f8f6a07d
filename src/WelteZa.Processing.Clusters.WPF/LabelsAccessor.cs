  /*
   * Fills a cluster label control from one cluster statistic, chosen by the label's Type. Each
   * case sets the caption, the value text and the scale format that marks the value as buy, sell
   * or neither. A null cluster blanks all three fields. Formation time is built in one static
   * StringBuilder that is cleared on each call and shared by all callers.
   */
  using System;
  using System.Text;
  using WelteZa.Processing.Clusters.Settings.WPF;
  using Label = System.Windows.Controls.Label;
  using static WelteZa.Processing.Clusters.Settings.WPF.ClusterLabesSymbols;

  namespace WelteZa.Processing.Clusters.WPF
  {
      internal static class LabelsAccessor
      {
          /// <summary>
          /// The initial content is discarded, because GetFormationTime clears the builder before
          /// each use.
          /// </summary>
          private static readonly StringBuilder Builder = new("00:00:00");

          internal static void UpdateTarget(ExClusterLabel target, ICluster cluster)
          {
              if (cluster is null)
              {
                  target.ScaleFormat = ScaleFormat.None;
                  target.Label = string.Empty;
                  target.Text = string.Empty;
                  return;
              }

              // Any type without a case here throws a ClusterException instead of leaving the
              // label unchanged.
              switch (target.Type)
              {
                  case ClusterLabelType.FormationTime:
                  {
                      target.ScaleFormat = ScaleFormat.None;
                      target.Label = FormationTime;
                      target.Text = GetFormationTime(cluster);
                      break;
                  }

                  case ClusterLabelType.TradesCount:
                  {
                      target.ScaleFormat = ScaleFormat.None;
                      target.Label = TradesCount;
                      target.Text = cluster.Trades.Total.ToString();
                      break;
                  }

                  case ClusterLabelType.PriceRange:
                  {
                      target.ScaleFormat = ScaleFormat.None;
                      target.Label = PriceRange;
                      target.Text = cluster.Range.Delta.ToString("G");
                      break;
                  }

                  // This case does not set ScaleFormat, so the label keeps whatever format the
                  // previous update gave it.
                  case ClusterLabelType.Intensity:
                  {
                      target.Label = Intensity;
                      target.Text = cluster.Intensity.Total.ToString();
                      break;
                  }

                  case ClusterLabelType.TotalVolumes:
                  {
                      target.ScaleFormat = ScaleFormat.None;
                      target.Label = TotalVolumes;
                      target.Text = cluster.Volumes.Total.ToString("G");
                      break;
                  }

                  case ClusterLabelType.BuyVolumes:
                  {
                      target.ScaleFormat = ScaleFormat.Buy;
                      // Buy and sell labels show the percentage as the caption and the raw volume
                      // as the value.
                      target.Label = cluster.Volumes.BuyPercent.ToString("G") + "%";
                      target.Text = cluster.Volumes.BuyVolume.ToString("G");
                      break;
                  }

                  case ClusterLabelType.SellVolumes:
                  {
                      target.ScaleFormat = ScaleFormat.Sell;
                      target.Label = cluster.Volumes.SellPercent.ToString("G") + "%";
                      target.Text = cluster.Volumes.SellVolume.ToString("G");
                      break;
                  }

                  case ClusterLabelType.DeltaVolumes:
                  {
                      // Only a positive delta uses the buy format, so a delta of exactly zero is
                      // shown with the sell format.
                      target.ScaleFormat = cluster.Volumes.DeltaVolume > 0 ? ScaleFormat.Buy : ScaleFormat.Sell;
                      target.Label = cluster.Volumes.DeltaPercent.ToString("G") + "%";
                      target.Text = cluster.Volumes.DeltaVolume.ToString("G");
                      break;
                  }

                  case ClusterLabelType.AverageVolumes:
                  {
                      target.ScaleFormat = ScaleFormat.None;
                      target.Label = AvgVolumes;
                      // Rounds the average to the cluster's own number of decimal places, with
                      // midpoints going away from zero. For example, 2.345 with 2 places gives
                      // 2.35.
                      target.Text = Math.Round(cluster.Volumes.AvgVolume, cluster.Volumes.DecimalPlaces, MidpointRounding.AwayFromZero).ToString("G");
                      break;
                  }

                  default:
                      throw new ClusterException($"Type '{target.Type}' is not supported");
              }
          }

          /// <summary>
          /// Treats the elapsed milliseconds from StartTime to LastTime as an offset from the Unix
          /// epoch and formats that as hh:mm:ss. For example, 3,723,000 ms gives 01:02:03. Spans of
          /// a day or more wrap, because only the hour is shown.
          /// </summary>
          private static string GetFormationTime(ICluster cluster)
          {
              var startTime = cluster.Time.StartTime;
              var time = DateTimeOffset.FromUnixTimeMilliseconds(cluster.Time.LastTime - startTime);

              Builder.Clear();

              // PadLeft makes each part two characters wide, so 5 becomes 05.
              Builder.Append(time.Hour.ToString().PadLeft(2, '0'));
              Builder.Append(':');
              Builder.Append(time.Minute.ToString().PadLeft(2, '0'));
              Builder.Append(':');
              Builder.Append(time.Second.ToString().PadLeft(2, '0'));

              return Builder.ToString();
          }
      }
  }
