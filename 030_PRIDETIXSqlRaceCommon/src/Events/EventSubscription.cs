namespace PRIDETIX.SqlRace.Common.Events
{
    using System;

    /// <summary>
    /// The publisher-thread subscription strategy: the action runs inline during Publish when the
    /// filter accepts the payload. Derived strategies override <see cref="InvokeAction"/>.
    /// </summary>
    public class EventSubscription<TPayload> : IEventSubscription
    {
        private readonly IDelegateReference actionReference;
        private readonly IDelegateReference filterReference;

        public EventSubscription(IDelegateReference actionReference, IDelegateReference filterReference)
        {
            if (actionReference == null)
            {
                throw new ArgumentNullException(nameof(actionReference));
            }

            if (!(actionReference.Target is Action<TPayload>))
            {
                throw new ArgumentException("The action reference must target an Action<" + typeof(TPayload).Name + ">.", nameof(actionReference));
            }

            if (filterReference == null)
            {
                throw new ArgumentNullException(nameof(filterReference));
            }

            if (!(filterReference.Target is Predicate<TPayload>))
            {
                throw new ArgumentException("The filter reference must target a Predicate<" + typeof(TPayload).Name + ">.", nameof(filterReference));
            }

            this.actionReference = actionReference;
            this.filterReference = filterReference;
        }

        /// <summary>
        /// The subscriber's action, or null once a weakly held subscriber has been collected.
        /// </summary>
        public Action<TPayload> Action
        {
            get { return (Action<TPayload>)actionReference.Target; }
        }

        /// <summary>
        /// The subscriber's filter, or null once a weakly held subscriber has been collected.
        /// </summary>
        public Predicate<TPayload> Filter
        {
            get { return (Predicate<TPayload>)filterReference.Target; }
        }

        public SubscriptionToken SubscriptionToken { get; set; }

        /// <summary>
        /// Returns null when the action or the filter is no longer alive, which marks the
        /// subscription as dead for pruning.
        /// </summary>
        public virtual Action<object[]> GetExecutionStrategy()
        {
            Action<TPayload> action = Action;
            Predicate<TPayload> filter = Filter;
            if (action == null || filter == null)
            {
                return null;
            }

            return arguments =>
            {
                TPayload argument = default(TPayload);
                if (arguments != null && arguments.Length > 0 && arguments[0] != null)
                {
                    argument = (TPayload)arguments[0];
                }

                if (filter(argument))
                {
                    InvokeAction(action, argument);
                }
            };
        }

        public bool HasExecutionStrategy()
        {
            return Action != null && Filter != null;
        }

        /// <summary>
        /// Runs the action on the publishing thread.
        /// </summary>
        public virtual void InvokeAction(Action<TPayload> action, TPayload argument)
        {
            action(argument);
        }
    }
}
