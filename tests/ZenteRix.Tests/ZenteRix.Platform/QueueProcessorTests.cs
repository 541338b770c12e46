using System.Collections.Generic;
using Xunit;
using ZenteRix.Platform.Services;

namespace ZenteRix.Tests.Platform
{
    public sealed class QueueProcessorTests
    {
        [Fact]
        public void ItemsQueuedDuringARunAreProcessedInOrderByThatRunNotReentrantly()
        {
            var queue = new QueueProcessor<int>();
            var processed = new List<int>();
            var depth = 0;
            var deepest = 0;
            void Process(int item)
            {
                depth++;
                deepest = System.Math.Max(deepest, depth);
                processed.Add(item);
                if (item == 1)
                {
                    // Execute called from inside Process must return without processing. Item 3 is
                    // then handled by the outer run, after 2, and a depth of 1 shows there was no
                    // nested call.
                    queue.Enqueue(3);
                    queue.Execute(Process);
                }

                depth--;
            }

            queue.Enqueue(1);
            queue.Enqueue(2);
            queue.Execute(Process);

            Assert.Equal(new[] { 1, 2, 3 }, processed);
            Assert.Equal(1, deepest);
        }
    }
}
