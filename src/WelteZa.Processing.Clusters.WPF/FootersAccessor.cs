  /*
   * Sets a cluster footer's text to the hour, minute and second of the cluster's start range, or
   * clears the text when the cluster is null.
   */
  using WelteZa.Common;
  using WelteZa.Processing.Clusters.WPF;

  namespace WelteZa.Processing.Clusters.WPF
  {
      internal static class FootersAccessor
      {
          internal static void UpdateTarget(ExClusterFooter target, ICluster cluster)
          {
              if (cluster is null)
              {
                  target.Text = string.Empty;
                  return;
              }

              var dateTime = cluster.Time.StartRange.FromUnixTimeMilliseconds();
              target.Text = $"{dateTime.Hour:D2}:{dateTime.Minute:D2}:{dateTime.Second:D2}";
          }
      }
  }
