namespace PRIDETIX.SqlRace.Common.Events
{
    using System;
    using System.Threading;

    /// <summary>
    /// The background subscription strategy.
    /// </summary>
    public class BackgroundEventSubscription<TPayload> : EventSubscription<TPayload>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="BackgroundEventSubscription{TPayload}"/> class.
        /// </summary>
        /// <param name="actionReference">A reference to the target action pointed by the <see cref="IEventSubscription"/>.</param>
        /// <param name="filterReference">A reference to the target filter pointed by the <see cref="IEventSubscription"/>.</param>
        public BackgroundEventSubscription(IDelegateReference actionReference, IDelegateReference filterReference)
            : base(actionReference, filterReference)
        {
        }

        /// <summary>
        /// Executes the <see cref="Action"/> using the <see cref="ThreadPool"/>.
        /// </summary>
        public override void InvokeAction(Action<TPayload> action, TPayload argument)
        {
            // Publish returns without waiting. An exception thrown by the action is unhandled on a
            // pool thread, which terminates the process.
            ThreadPool.QueueUserWorkItem(o => action(argument));
        }
    }
}
