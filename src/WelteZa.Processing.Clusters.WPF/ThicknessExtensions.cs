  /*
   * Adds helpers on WPF Thickness that check whether all four sides are zero and sum the
   * horizontal or vertical sides.
   */
  using System.Windows;

  namespace WelteZa.Processing.Clusters.WPF
  {
      public static class ThicknessExtensions
      {
          public static bool IsEmpty(this ref Thickness thickness) => thickness.Left == 0
              && thickness.Top == 0
              && thickness.Right == 0
              && thickness.Bottom == 0;

          /// <summary>
          /// For example, Left 2 and Right 3 give a width of 5.
          /// </summary>
          public static double Width(this Thickness thickness) => thickness.Left + thickness.Right;

          public static double Height(this ref Thickness thickness) => thickness.Top + thickness.Bottom;
      }
  }
