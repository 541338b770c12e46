/*
 * A subject that spreads items over a fixed number of lanes by the hash of a group key. Each lane
 * delivers its items in order on its own event-loop thread. OnNext feeds the item pipeline, while
 * OnCompleted and OnError go to a separate subject observed on the current thread. Each Subscribe
 * builds its own grouping, so every subscriber gets its own lanes and threads.
 */
using System;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;

namespace PRIDETIX.SqlRace.Common.Threading
{
    public sealed class GroupedParallelSubject<T> : ISubject<T>, IDisposable
    {
        private readonly int degreeOfParallelisation;
        private readonly Func<T, object> getGroupId;

        private readonly CompositeDisposable disposer = new CompositeDisposable();
        private readonly Subject<T> nonItemSubject = new Subject<T>();
        private readonly Subject<T> pipeline = new Subject<T>();

        public GroupedParallelSubject(int degreeOfParallelisation, Func<T, object> getGroupId)
        {
            this.degreeOfParallelisation = degreeOfParallelisation;
            this.getGroupId = getGroupId;

            disposer.Add(pipeline);
            disposer.Add(nonItemSubject);
        }

        public void Dispose()
        {
            disposer.Dispose();
        }

        public IDisposable Subscribe(IObserver<T> observer)
        {
            // Items first move to the task pool and are then split by lane number. A new group,
            // and with it a new event-loop thread, appears the first time a lane number is seen.
            var parallelPipeline = pipeline
                .ObserveOn(TaskPoolScheduler.Default)
                .GroupBy(ThreadAffinity); 

            var subscription = new CompositeDisposable();

            // Completion and errors do not pass through the lanes, so OnCompleted can reach the
            // observer before items that are still queued in a lane.
            subscription.Add(
                nonItemSubject
                    .ObserveOn(CurrentThreadScheduler.Instance)
                    .Subscribe(observer)
            );

            subscription.Add(parallelPipeline.Subscribe(group => SubscribeToProcessingGroup(group, observer, subscription)));
            // Disposing the subject also ends the subscription, its groups and their threads.
            disposer.Add(subscription);

            return subscription;
        }

        public void OnCompleted()
        {
            nonItemSubject.OnCompleted();
        }

        public void OnError(Exception error)
        {
            nonItemSubject.OnError(error);
        }

        public void OnNext(T value)
        {
            pipeline.OnNext(value);
        }

        private void SubscribeToProcessingGroup(IObservable<T> group, IObserver<T> observer, CompositeDisposable owner)
        {
            // One event-loop thread per group keeps that group's items in order. The given owner
            // ends the group subscription and its thread.
            var scheduler = new EventLoopScheduler();

            owner.Add(
                group
                    .ObserveOn(scheduler)
                    .Subscribe(observer)
            );

            owner.Add(scheduler);
        }

        private int ThreadAffinity(T value)
        {
            try
            {
                var id = getGroupId(value);
                // The remainder is taken before Math.Abs, so a negative hash still lands between 0
                // and the lane count minus 1. For a hash of -7 with 5 lanes, -7 % 5 is -2, so the
                // lane is 2.
                return Math.Abs(id.GetHashCode() % degreeOfParallelisation);
            }
            catch (Exception exception)
            {
                Log.Error(exception, $"Exception happened while getting affinity for {typeof(T)}. This means that either the grouping criteria or {"GetHashCode"} implementation is incorrect.");
                // If the key function or GetHashCode fails, the item goes to lane 0 instead of
                // being dropped.
                return 0;
            }
        }
    }
}
