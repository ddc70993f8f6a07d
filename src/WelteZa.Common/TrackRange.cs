using System;
using System.Collections;
using System.Collections.Generic;

namespace WelteZa.Common
{
    /// <summary>
    /// The visible price ladder: Count levels of Step from TopValue down, centred on MidValue, the
    /// level at or just above the value, so that with the book's mid price the best ask lies at or
    /// above it and the best bid below.
    /// </summary>
    public interface ITrackRange : IReadOnlyCollection<decimal>
    {
        decimal Step { get; }

        decimal MidValue { get; }

        decimal TopValue { get; }

        decimal BottomValue { get; }

        /// <summary>
        /// False while the step, the count or the top value is zero.
        /// </summary>
        bool IsCalculated { get; }

        /// <summary>
        /// This range when the count is its own, else a new range of the count with this step and
        /// centre.
        /// </summary>
        ITrackRange ScaleTo(int count);

        /// <summary>
        /// How many steps the value lies below the top.
        /// </summary>
        double GetTopStepsOffset(decimal value);

        IDisposable Changed(Action handler);
    }

    public class TrackRange : ITrackRange
    {
        private readonly DisposableAction changed = new DisposableAction();
        private decimal value;

        public TrackRange(int count)
        {
            Count = count;
        }

        public int Count { get; }

        public decimal Step { get; private set; }

        public decimal MidValue { get; private set; }

        public decimal TopValue { get; private set; }

        public decimal BottomValue { get; private set; }

        public bool IsCalculated => Count > 0 && Step != 0 && TopValue != 0;

        /// <summary>
        /// Takes the increment of the range as the step.
        /// </summary>
        public void SetRange(InclusiveRange range)
        {
            Step = range.Increment;
            Calculate();
        }

        /// <summary>
        /// Centres the ladder on the level of the value.
        /// </summary>
        public void SetValue(decimal value)
        {
            this.value = value;
            Calculate();
        }

        public ITrackRange ScaleTo(int count)
        {
            if (count == Count)
                return this;

            var range = new TrackRange(count) { Step = Step, value = value };
            range.Calculate();
            return range;
        }

        public double GetTopStepsOffset(decimal value) => Step == 0 ? 0 : (double)((TopValue - value) / Step);

        public IDisposable Changed(Action handler) => changed.Attach(handler);

        public IEnumerator<decimal> GetEnumerator()
        {
            var top = TopValue;
            var step = Step;
            for (var i = 0; i < Count; i++)
                yield return top - (step * i);
        }

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        private void Calculate()
        {
            var top = TopValue;
            var bottom = BottomValue;
            if (Step != 0)
            {
                MidValue = Math.Ceiling(value / Step) * Step;
                TopValue = MidValue + (Step * (Count / 2));
                BottomValue = TopValue - (Step * (Count - 1));
            }

            if (top != TopValue || bottom != BottomValue)
                changed.Invoke();
        }
    }
}
