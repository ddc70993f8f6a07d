  /*
   * Turns a cluster's per-price-level statistics into the text and histogram bar (colour and fill)
   * of one grid cell. UpdateTarget fills an ExClusterValue control: it writes the text through
   * UpdateTargetText, then picks the colour and fill from the cell's fill option type.
   * GetScaleFormat and GetScaleFactor work out the same colour and fill from settings, level and
   * cluster alone, with no control involved. Every fill, in all three, divides a level value by a
   * denominator that GetHistogramTotal chooses from the settings' HistogramType and that
   * PercentOfTotal then applies. The class keeps no state, so results depend only on the
   * arguments.
   */
  using System;
  using WelteZa.Common;
  using WelteZa.Processing.Clusters.Settings.WPF;
  using WelteZa.Processing.Clusters.WPF;

  namespace WelteZa.Processing.Clusters.WPF
  {
      /// <summary>
      /// All members are static and no field is declared, so calls from different cells cannot
      /// affect one another.
      /// </summary>
      internal static class LevelValueAccessor
      {
          /// <summary>
          /// Updates a level cell's text and histogram bar. A null cluster returns without touching
          /// the cell, so it keeps its previous content.
          /// </summary>
          internal static void UpdateTarget(ExClusterValue target, ICluster cluster)
          {
              // LabelsAccessor.UpdateTarget clears its control on a null cluster, but this method
              // leaves the text, colour and fill of the cell exactly as they were.
              if (cluster is null)
              {
                  return;
              }

              // The cluster's level collection is read once and used both for the open and close
              // prices and for the per-metric maxima in the cases below.
              var clusterLevels = cluster.Levels;
              var level = target.Level;

              // A cell with no level is blanked and no histogram is computed for it.
              if (level is null)
              {
                  // Only the colour and text are reset here; ScaleFactor keeps whatever fill the
                  // cell last had, as it does in the histogram-off branch.
                  target.ScaleFormat = ScaleFormat.None;
                  target.Text = string.Empty;
                  return;
              }

              var settings = target.Settings;
              // Text is set before the histogram check so values still show when the bar is turned
              // off.
              UpdateTargetText(target, settings.Type);

              // With the histogram turned off only the colour is reset; ScaleFactor keeps its last
              // value.
              if (!target.HistogramEnabled)
              {
                  target.ScaleFormat = ScaleFormat.None;
                  return;
              }

              // This switch mirrors GetScaleFormat and GetScaleFactor below; a new fill type must
              // be added to all three, plus UpdateTargetText.
              switch (settings.Type)
              {
                  case ClusterFillOptionType.Price:
                  {
                      // Only the prices of the open and close levels are compared, so every level
                      // of the cluster gets the same colour in this mode.
                      var openPrice = clusterLevels.OpenLevel.Price;
                      var closePrice = clusterLevels.CloseLevel.Price;
                      // The bar colour follows the whole cluster's direction: close above open is
                      // Buy, below is Sell, equal is Neutral.
                      target.ScaleFormat = closePrice == openPrice ? ScaleFormat.Neutral : (
                          closePrice > openPrice ? ScaleFormat.Buy : ScaleFormat.Sell
                      );
                      // Levels between the open and close prices are fully filled and all other
                      // levels are empty, which draws a candle body.
                      target.ScaleFactor = level.Price.InRange(openPrice, closePrice) ? 1f : 0;
                      // A level's own data never changes its fill here, only whether its price
                      // lies between the cluster's open and close prices.
                      break;
                  }

                  case ClusterFillOptionType.Intensity:
                  {
                      target.ScaleFormat = ScaleFormat.Neutral;
                      // The denominator depends on HistogramType: with ClusterMax and a cluster
                      // intensity total of 200, a level's IntensityTotal is measured against 200
                      // rather than against the largest single level's intensity.
                      target.ScaleFactor = settings.GetHistogramTotal(clusterLevels.Max.Intensity, cluster.Intensity.Total).PercentOfTotal(level.IntensityTotal);
                      break;
                  }

                  case ClusterFillOptionType.IntensityBuy:
                  {
                      target.ScaleFormat = ScaleFormat.Buy;
                      // The buy bar pairs the level's IntensityBuy with the largest level
                      // IntensityBuy or with the cluster's Intensity.BuyCount, so buy levels are
                      // scaled only against buy figures.
                      target.ScaleFactor = settings.GetHistogramTotal(clusterLevels.Max.IntensityBuy, cluster.Intensity.BuyCount).PercentOfTotal(level.IntensityBuy);
                      break;
                  }

                  case ClusterFillOptionType.IntensitySell:
                  {
                      target.ScaleFormat = ScaleFormat.Sell;
                      // Mirrors the buy case with sell figures, so buy and sell bars in one grid
                      // can use different denominators.
                      target.ScaleFactor = settings.GetHistogramTotal(clusterLevels.Max.IntensitySell, cluster.Intensity.SellCount).PercentOfTotal(level.IntensitySell);
                      break;
                  }

                  case ClusterFillOptionType.TimeDuration:
                  {
                      target.ScaleFormat = ScaleFormat.Neutral;
                      // The integer duration is widened to decimal for GetHistogramTotal, which
                      // takes decimal arguments for every metric.
                      target.ScaleFactor = settings.GetHistogramTotal(clusterLevels.Max.TimeDuration, cluster.Time.Duration).PercentOfTotal(level.Time.Duration);
                      break;
                  }

                  case ClusterFillOptionType.TradesCount:
                  {
                      target.ScaleFormat = ScaleFormat.Neutral;
                      // Trade counts are scaled the same way as intensity, with Trades.Total as
                      // the cluster-wide denominator.
                      target.ScaleFactor = settings.GetHistogramTotal(clusterLevels.Max.TradesCount, cluster.Trades.Total).PercentOfTotal(level.Trades.Total);
                      break;
                  }

                  case ClusterFillOptionType.TradesBuy:
                  {
                      target.ScaleFormat = ScaleFormat.Buy;
                      target.ScaleFactor = settings.GetHistogramTotal(clusterLevels.Max.TradesBuy, cluster.Trades.BuyCount).PercentOfTotal(level.Trades.BuyCount);
                      break;
                  }

                  case ClusterFillOptionType.TradesSell:
                  {
                      target.ScaleFormat = ScaleFormat.Sell;
                      target.ScaleFactor = settings.GetHistogramTotal(clusterLevels.Max.TradesSell, cluster.Trades.SellCount).PercentOfTotal(level.Trades.SellCount);
                      break;
                  }

                  case ClusterFillOptionType.Volume:
                  {
                      target.ScaleFormat = ScaleFormat.Neutral;
                      target.ScaleFactor = settings.GetHistogramTotal(clusterLevels.Max.Volume, cluster.Volumes.Total).PercentOfTotal(level.Volumes.Total);
                      break;
                  }

                  case ClusterFillOptionType.VolumeDelta:
                  {
                      // The bar length uses the absolute delta so sell-heavy levels get bars of
                      // the same length, with colour giving the sign.
                      var delta = level.Volumes.DeltaVolume;
                      // Example: a level with 30 bought and 50 sold has a delta of -20 and a
                      // deltaAbs of 20, so it gets the same bar length as a level at +20.
                      var deltaAbs = Math.Abs(delta);

                      // Unlike the DeltaVolumes label in LabelsAccessor, where a zero delta is
                      // coloured Sell, a zero level delta here is Neutral.
                      target.ScaleFormat = delta == 0 ? ScaleFormat.Neutral : (
                          delta > 0 ? ScaleFormat.Buy : ScaleFormat.Sell
                      );
                      // In Cluster mode the total is the cluster's volume, which no level's
                      // absolute delta can pass, as the net delta can when buys and sells nearly
                      // cancel.
                      target.ScaleFactor = settings.GetHistogramTotal(clusterLevels.MaxVolumeDelta, cluster.Volumes.Total).PercentOfTotal(deltaAbs);
                      break;
                  }

                  case ClusterFillOptionType.VolumeBuy:
                  {
                      target.ScaleFormat = ScaleFormat.Buy;
                      target.ScaleFactor = settings.GetHistogramTotal(clusterLevels.Max.VolumeBuy, cluster.Volumes.BuyVolume).PercentOfTotal(level.Volumes.BuyVolume);
                      break;
                  }

                  case ClusterFillOptionType.VolumeSell:
                  {
                      target.ScaleFormat = ScaleFormat.Sell;
                      target.ScaleFactor = target.Settings.GetHistogramTotal(clusterLevels.Max.VolumeSell, cluster.Volumes.SellVolume).PercentOfTotal(level.Volumes.SellVolume);
                      break;
                  }

                  default:
                      // This throws NotSupportedException, while LabelsAccessor throws
                      // ClusterException for an unknown type, so a caller catching one of them
                      // will not catch the other.
                      throw new NotSupportedException($"Type '{target.Settings.Type}' is not supported");
              }
          }

          /// <summary>
          /// Sets only the displayed text for a level. The level must not be null because it is
          /// dereferenced without a check.
          /// </summary>
          internal static void UpdateTargetText(ExClusterValue target, ClusterFillOptionType fillOptionType)
          {
              // UpdateTarget calls this only after its null-level check, so a direct caller must
              // make the same check before calling.
              var level = target.Level;

              // The type comes from the parameter rather than from target.Settings, so a caller
              // can show one metric's text whatever the cell's settings say.
              switch (fillOptionType)
              {
                  case ClusterFillOptionType.Price:
                  {
                      target.Text = level.Price.ToString();
                      break;
                  }

                  case ClusterFillOptionType.Intensity:
                  {
                      target.Text = level.IntensityTotal.ToString();
                      break;
                  }

                  case ClusterFillOptionType.IntensityBuy:
                  {
                      target.Text = level.IntensityBuy.ToString();
                      break;
                  }

                  case ClusterFillOptionType.IntensitySell:
                  {
                      target.Text = level.IntensitySell.ToString();
                      break;
                  }

                  case ClusterFillOptionType.TimeDuration:
                  {
                      // The "# ###ms" pattern drops leading digits for zero, so zero is written
                      // out explicitly; 12345 becomes "12 345ms".
                      target.Text = level.Time.Duration == 0 ? "0ms" : level.Time.Duration.ToString("# ###ms");
                      break;
                  }

                  case ClusterFillOptionType.TradesCount:
                  {
                      target.Text = level.Trades.Total.ToString();
                      break;
                  }

                  case ClusterFillOptionType.TradesBuy:
                  {
                      target.Text = level.Trades.BuyCount.ToString();
                      break;
                  }

                  case ClusterFillOptionType.TradesSell:
                  {
                      target.Text = level.Trades.SellCount.ToString();
                      break;
                  }

                  case ClusterFillOptionType.Volume:
                  {
                      target.Text = level.Volumes.Total.ToString();
                      break;
                  }

                  case ClusterFillOptionType.VolumeDelta:
                  {
                      // A zero decimal can keep its scale, such as 0.00; Normalize strips it so
                      // the cell shows "0".
                      var volume = level.Volumes.DeltaVolume == 0 ? level.Volumes.DeltaVolume.Normalize() : level.Volumes.DeltaVolume;
                      target.Text = volume.ToString();
                      break;
                  }

                  case ClusterFillOptionType.VolumeBuy:
                  {
                      target.Text = level.Volumes.BuyVolume.ToString();
                      break;
                  }

                  case ClusterFillOptionType.VolumeSell:
                  {
                      target.Text = level.Volumes.SellVolume.ToString();
                      break;
                  }

                  default:
                      throw new NotSupportedException($"Type '{fillOptionType}' is not supported");
              }
          }

          /// <summary>
          /// Works out the colour independently of a control, and must agree with the switch in
          /// UpdateTarget.
          /// </summary>
          internal static ScaleFormat GetScaleFormat(this ClusterFillOptionValueSettings source, IClusterLevel level, ICluster cluster)
          {
              // Only source.Type is read; HistogramType and HistogramEnabled play no part in the
              // colour.
              var clusterLevels = cluster.Levels;

              // Metrics with a fixed colour share case labels, so only Price and VolumeDelta look
              // at any data.
              switch (source.Type)
              {
                  case ClusterFillOptionType.Price:
                  {
                      var openPrice = clusterLevels.OpenLevel.Price;
                      var closePrice = clusterLevels.CloseLevel.Price;
                      // Same direction rule as the Price case in UpdateTarget: close above open is
                      // Buy, below is Sell, and equal is Neutral.
                      return closePrice == openPrice ? ScaleFormat.Neutral : (
                          closePrice > openPrice ? ScaleFormat.Buy : ScaleFormat.Sell
                      );
                  }

                  // Totals that carry no buy or sell side are always drawn Neutral.
                  case ClusterFillOptionType.Intensity:
                  case ClusterFillOptionType.TimeDuration:
                  case ClusterFillOptionType.TradesCount:
                  case ClusterFillOptionType.Volume:
                  {
                      return ScaleFormat.Neutral;
                  }

                  // Buy-side metrics are always Buy, whatever their values, including zero.
                  case ClusterFillOptionType.IntensityBuy:
                  case ClusterFillOptionType.TradesBuy:
                  case ClusterFillOptionType.VolumeBuy:
                  {
                      return ScaleFormat.Buy;
                  }

                  // Sell-side metrics are always Sell, whatever their values, including zero.
                  case ClusterFillOptionType.IntensitySell:
                  case ClusterFillOptionType.TradesSell:
                  case ClusterFillOptionType.VolumeSell:
                  {
                      return ScaleFormat.Sell;
                  }

                  case ClusterFillOptionType.VolumeDelta:
                  {
                      // VolumeDelta is the only case that dereferences level here, so the other
                      // types work even with a null level, while this one needs a level.
                      var delta = level.Volumes.DeltaVolume;
                      return delta == 0 ? ScaleFormat.Neutral : (
                          delta > 0 ? ScaleFormat.Buy : ScaleFormat.Sell
                      );
                  }

                  // Like UpdateTarget, an unknown type throws NotSupportedException instead of
                  // falling back to Neutral.
                  default:
                      throw new NotSupportedException($"Type '{source.Type}' is not supported");
              }
          }

          /// <summary>
          /// Works out the bar fill from 0 to 1, with the same scaling as UpdateTarget.
          /// </summary>
          internal static float GetScaleFactor(this ClusterFillOptionValueSettings source, IClusterLevel level, ICluster cluster)
          {
              // The histogram-enabled flag is not checked, so a fill is computed even when a cell
              // would show no bar; callers must decide whether to use it.
              var clusterLevels = cluster.Levels;
              switch (source.Type)
              {
                  // Each case must pass the same level and cluster values as the matching case in
                  // UpdateTarget, or a cell drawn through the control and one drawn through this
                  // method would differ.
                  case ClusterFillOptionType.Price:
                  {
                      var openPrice = clusterLevels.OpenLevel.Price;
                      var closePrice = clusterLevels.CloseLevel.Price;
                      // The int literal 0 converts to float, so the two branches return exactly 1
                      // or 0 and nothing between.
                      return level.Price.InRange(openPrice, closePrice) ? 1f : 0;
                  }

                  case ClusterFillOptionType.Intensity:
                  {
                      // Picks the intensity denominator through GetHistogramTotal in the same way
                      // as the control path, then takes the level's IntensityTotal against it.
                      return source.GetHistogramTotal(clusterLevels.Max.Intensity, cluster.Intensity.Total).PercentOfTotal(level.IntensityTotal);
                  }

                  case ClusterFillOptionType.IntensityBuy:
                  {
                      return source.GetHistogramTotal(clusterLevels.Max.IntensityBuy, cluster.Intensity.BuyCount).PercentOfTotal(level.IntensityBuy);
                  }

                  case ClusterFillOptionType.IntensitySell:
                  {
                      return source.GetHistogramTotal(clusterLevels.Max.IntensitySell, cluster.Intensity.SellCount).PercentOfTotal(level.IntensitySell);
                  }

                  case ClusterFillOptionType.TimeDuration:
                  {
                      // Durations here use Time.Duration at both level and cluster scope, so
                      // ClusterMax compares a level's time against the whole cluster's duration.
                      return source.GetHistogramTotal(clusterLevels.Max.TimeDuration, cluster.Time.Duration).PercentOfTotal(level.Time.Duration);
                  }

                  case ClusterFillOptionType.TradesCount:
                  {
                      // Counts are scaled against Trades.Total, or against the largest level count
                      // under LevelMax.
                      return source.GetHistogramTotal(clusterLevels.Max.TradesCount, cluster.Trades.Total).PercentOfTotal(level.Trades.Total);
                  }

                  case ClusterFillOptionType.TradesBuy:
                  {
                      return source.GetHistogramTotal(clusterLevels.Max.TradesBuy, cluster.Trades.BuyCount).PercentOfTotal(level.Trades.BuyCount);
                  }

                  case ClusterFillOptionType.TradesSell:
                  {
                      return source.GetHistogramTotal(clusterLevels.Max.TradesSell, cluster.Trades.SellCount).PercentOfTotal(level.Trades.SellCount);
                  }

                  case ClusterFillOptionType.Volume:
                  {
                      return source.GetHistogramTotal(clusterLevels.Max.Volume, cluster.Volumes.Total).PercentOfTotal(level.Volumes.Total);
                  }

                  case ClusterFillOptionType.VolumeDelta:
                  {
                      // Math.Abs keeps the sign out of the fill, leaving it to GetScaleFormat; a
                      // delta of -20 and one of +20 get the same fill.
                      var deltaAbs = Math.Abs(level.Volumes.DeltaVolume);
                      // Under LevelMax the denominator is MaxVolumeDelta rather than a member of
                      // Max, while under ClusterMax it is the cluster's total volume, as in
                      // UpdateTarget.
                      return source.GetHistogramTotal(clusterLevels.MaxVolumeDelta, cluster.Volumes.Total).PercentOfTotal(deltaAbs);
                  }

                  case ClusterFillOptionType.VolumeBuy:
                  {
                      // Buy volume is scaled against the largest level buy volume or the cluster's
                      // BuyVolume, according to HistogramType.
                      return source.GetHistogramTotal(clusterLevels.Max.VolumeBuy, cluster.Volumes.BuyVolume).PercentOfTotal(level.Volumes.BuyVolume);
                  }

                  case ClusterFillOptionType.VolumeSell:
                  {
                      // Sell volume follows the same pattern with sell figures.
                      return source.GetHistogramTotal(clusterLevels.Max.VolumeSell, cluster.Volumes.SellVolume).PercentOfTotal(level.Volumes.SellVolume);
                  }

                  default:
                      throw new NotSupportedException($"Type '{source.Type}' is not supported");
              }
          }

          /// <summary>
          /// Picks the value bars are scaled against: the largest level value, the cluster total,
          /// or a user maximum. None returns 0, and PercentOfTotal turns that into empty bars.
          /// </summary>
          private static decimal GetHistogramTotal(this ClusterFillOptionValueSettings source, decimal levelsTotal, decimal clusterTotal)
          {
              // Only HistogramType decides the result; the fill type was already settled by the
              // caller, which passes the matching pair of totals.
              switch (source.HistogramType)
              {
                  case HistogramType.LevelMax:
                  {
                      // levelsTotal is whatever maximum the caller passed, such as Max.Volume or
                      // MaxVolumeDelta, so this method never looks at levels itself.
                      return levelsTotal;
                  }

                  case HistogramType.ClusterMax:
                  {
                      // clusterTotal is the whole-cluster figure for the same metric, such as
                      // Volumes.Total for the Volume type.
                      return clusterTotal;
                  }

                  case HistogramType.CustomMax:
                  {
                      // One CustomHistogramMax serves every fill type, so the same number is used
                      // whether the metric is a count, a duration in milliseconds or a volume.
                      return source.CustomHistogramMax;
                  }

                  case HistogramType.None:
                  {
                      return 0;
                  }

                  default:
                      // Adding a HistogramType value needs a case here, or every histogram
                      // computation for that value throws.
                      throw new NotSupportedException($"Type '{source.HistogramType}' is not supported");
              }
          }
      }
  }
