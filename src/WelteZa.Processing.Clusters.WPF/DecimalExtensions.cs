  /*
   * Turns a part of a decimal total into a float fraction for display, rounded to two places and
   * clamped to the range 0 to 1.
   */
  using System;
  using System.Runtime.CompilerServices;

  namespace WelteZa.Processing.Clusters.WPF
  {
      internal static class DecimalExtensions
      {
          [MethodImpl(MethodImplOptions.AggressiveInlining)]
          public static float PercentOfTotal(this decimal total, decimal value)
          {
              // A zero total returns 0 instead of dividing by zero.
              if (total == 0)
              {
                  return 0;
              }

              // For example, value 3 and total 8 give 0.375, which rounds to 0.38.
              var percentValue = (float) Math.Round(value / total, 2);
              percentValue = Math.Abs(percentValue);
              percentValue = Math.Min(1, percentValue);

              return percentValue;
          }
      }
  }
