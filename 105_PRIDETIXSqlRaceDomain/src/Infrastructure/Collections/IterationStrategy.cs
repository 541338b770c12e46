using PRIDETIX.SqlRace.Domain.Infrastructure.Enumerators;

namespace PRIDETIX.SqlRace.Domain.Infrastructure.Collections
{
    /// <summary>
    /// Walks the indexes first to last forwards, or last to first in reverse:
    /// for (var i = strategy.Start; strategy.IsInBounds(i); i += strategy.StepValue).
    /// </summary>
    internal readonly struct IterationStrategy
    {
        private readonly int first;
        private readonly int last;

        public IterationStrategy(StepDirection direction, int first, int last)
        {
            this.first = first;
            this.last = last;
            var forward = direction == StepDirection.Forward;
            Start = forward ? first : last;
            StepValue = forward ? 1 : -1;
        }

        public int Start { get; }

        public int StepValue { get; }

        public bool IsInBounds(int index)
        {
            return index >= first && index <= last;
        }
    }
}
