namespace PRIDETIX.SqlRace.Common.Events
{
    using System;

    /// <summary>
    /// The UI dispatcher subscription strategy.
    /// </summary>
    public class DispatcherEventSubscription<TPayload> : EventSubscription<TPayload>
    {
        /// <summary>
        /// Delivery depends entirely on this facade; with DefaultDispatcher, whose BeginInvoke is
        /// empty, the action never runs.
        /// </summary>
        private readonly IDispatcherFacade dispatcher;

        /// <summary>
        /// Initializes a new instance of <see cref="DispatcherEventSubscription{TPayload}"/> class with an action reference, a filter reference 
        /// and a <see cref="Dispatcher"/> reference.
        /// </summary>
        /// <param name="actionReference">A reference to the target action pointed by the <see cref="IEventSubscription"/>.</param>
        /// <param name="filterReference">A reference to the target filter pointed by the <see cref="IEventSubscription"/>.</param>
        /// <param name="dispatcher">A reference to the <see cref="Dispatcher"/> (UI thread) to dispatch the call to the target action.</param>
        public DispatcherEventSubscription(IDelegateReference actionReference, IDelegateReference filterReference, IDispatcherFacade dispatcher)
            : base(actionReference, filterReference)
        {
            this.dispatcher = dispatcher;
        }

        /// <summary>
        /// Executes the <see cref="Action"/> using the <see cref="Dispatcher.BeginInvoke(Delegate, object[])"/> method.
        /// </summary>
        public override void InvokeAction(Action<TPayload> action, TPayload argument)
        {
            // Publish does not wait for the dispatcher to run the action.
            dispatcher.BeginInvoke(action, argument);
        }
    }
}
