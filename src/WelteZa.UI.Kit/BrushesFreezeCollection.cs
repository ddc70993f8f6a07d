/*
 * Hands out frozen brushes for reuse. An opaque, untransformed solid brush is swapped for one
 * frozen brush per colour. That brush is made on the first request and kept in a static dictionary
 * guarded by a lock. Any other brush comes back as is when it is already frozen, or else as a
 * frozen copy.
 */
using System.Collections.Generic;
using System.Windows.Media;

namespace WelteZa.UI.Kit
{
    /// <summary>
    /// Frozen brushes shared by colour, so that equal solid brushes are one frozen instance.
    /// </summary>
    public static class BrushesFreezeCollection
    {
        private static readonly Dictionary<Color, SolidColorBrush> SolidBrushes = new Dictionary<Color, SolidColorBrush>();

        public static Brush Freeze(Brush brush)
        {
            if (brush is SolidColorBrush solid && solid.Opacity == 1 && solid.Transform == null)
            {
                lock (SolidBrushes)
                {
                    if (!SolidBrushes.TryGetValue(solid.Color, out var shared))
                    {
                        shared = new SolidColorBrush(solid.Color);
                        shared.Freeze();
                        SolidBrushes.Add(solid.Color, shared);
                    }

                    return shared;
                }
            }

            if (brush.IsFrozen)
            {
                return brush;
            }

            // Freezing a copy leaves the caller's brush unfrozen and still editable.
            var frozen = brush.CloneCurrentValue();
            frozen.Freeze();
            return frozen;
        }
    }
}
