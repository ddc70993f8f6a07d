using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading;

namespace WelteZa.Common
{
    /// <summary>
    /// Ids unique and rising within a run; the first one is taken from the clock, so ids of
    /// different runs do not meet.
    /// </summary>
    public static class IdGenerator
    {
        private static long current = DateTime.UtcNow.Ticks;

        public static long GetNext() => Interlocked.Increment(ref current);

        public static string GetNextString() => GetNext().ToString(CultureInfo.InvariantCulture);
    }

    public static class FieldHelper
    {
        /// <summary>
        /// Stores the value and returns true when it differs from the field.
        /// </summary>
        public static bool SetValue<T>(ref T field, T value)
        {
            if (EqualityComparer<T>.Default.Equals(field, value))
                return false;

            field = value;
            return true;
        }

        public static bool SetValue<T>(ref T field, T value, Action changed)
        {
            if (!SetValue(ref field, value))
                return false;

            changed();
            return true;
        }
    }

    public static class DecimalExtensions
    {
        /// <summary>
        /// The value without trailing zeros: 1.2300 gives 1.23.
        /// </summary>
        public static decimal Normalize(this decimal value) => value / 1.000000000000000000000000000000000m;

        public static decimal RoundToStep(this decimal value, decimal step) => RoundToStep(value, step, true);

        /// <summary>
        /// Rounds to the nearest multiple of the step, or down to it when toNearest is false.
        /// </summary>
        public static decimal RoundToStep(this decimal value, decimal step, bool toNearest)
        {
            if (step == 0)
                return value;

            var steps = value / step;
            return (toNearest ? Math.Round(steps, MidpointRounding.AwayFromZero) : Math.Floor(steps)) * step;
        }

        /// <summary>
        /// True when the value is a multiple of count steps.
        /// </summary>
        public static bool IsMultipleOf(this decimal value, decimal step, int count)
        {
            var size = step * count;
            return size != 0 && value % size == 0;
        }

        /// <summary>
        /// True when the value lies between the two bounds, both included, in either order.
        /// </summary>
        public static bool InRange(this decimal value, decimal bound1, decimal bound2)
            => value >= Math.Min(bound1, bound2) && value <= Math.Max(bound1, bound2);
    }

    /// <summary>
    /// A range of values with both ends included and the increment between them.
    /// </summary>
    public sealed record InclusiveRange(decimal Minimum, decimal Maximum, decimal Increment)
    {
        public InclusiveRange Multiply(decimal factor) => this with { Increment = Increment * factor };

        /// <summary>
        /// Decimal places of the increment: 0.001 gives 3.
        /// </summary>
        public int Accuracy => Increment.Normalize().Scale;
    }
}
