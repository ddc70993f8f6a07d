  /*
   * Converts WPF sizes to rectangles anchored at the origin, and grows a size by the four sides of
   * a thickness.
   */
  using System.Runtime.CompilerServices;
  using System.Windows;

  namespace WelteZa.Processing.Clusters.WPF
  {
      public static class SizeExtensions
      {
          private static readonly Point ZeroPoint = new (x: 0, y: 0);

          [MethodImpl(MethodImplOptions.AggressiveInlining)]
          public static Rect ToRect(this Size size) => new (ZeroPoint, size);

          /// <summary>
          /// For example, 100x50 with every side 5 gives 110x60. The size is passed by reference
          /// but left unchanged, because a new Size is returned.
          /// </summary>
          [MethodImpl(MethodImplOptions.AggressiveInlining)]
          public static Size AddThickness(this ref Size size, Thickness thickness) => new Size(
              width: size.Width + thickness.Left + thickness.Right,
              height: size.Height + thickness.Top + thickness.Bottom);
      }
  }
