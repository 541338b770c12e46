namespace PRIDETIX.SqlRace.Common.Events
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// This class keeps a list of weak references to the <see cref="IEventSubscription"/> subscribed to it 
    /// through the use of the <see cref="Subscribe(Action{TPayload})"/> method, and allows publications to it, 
    /// which will execute the each <see cref="IEventSubscription"/>'s <see cref="IEventSubscription.GetExecutionStrategy"/>, according 
    /// to the <see cref="ThreadOption"/> chosen when subscribing.
    /// The recommended way of using this class is via inheritance, creating a strong typed event as the following:
    /// <code>public class MyEvent : CompositePresentationEvent&lt;MyEventArgs&gt; { }</code>
    /// After declaring it, you can use it without the need to inherit from it, just to subscribe and publish, 
    /// as the code below:
    /// <code>
    ///         MyEvent myEvent = eventAggregator.GetEvent&lt;MyEvent&gt;();
    ///         myEvent.Subscribe(DoAction);
    ///         myEvent.Publish(eargs);
    /// </code>
    /// <para/>Depending on the ThreadOption selected when subscribing, the <see cref="Action"/> can be executed 
    /// in the publisher thread, on the UI thread, or in a background thread.
    /// If the <see cref="Action"/> is to be invoked in the UI thread, the subscription should be created on the 
    /// UI thread, as the <see cref="Dispatcher.CurrentDispatcher"/> value on the moment of the acion is used to 
    /// dispatch the <see cref="Delegate"/> using <see cref="Dispatcher.BeginInvoke(Delegate, object[])"/>.
    /// </summary>
    /// <typeparam name="TPayload">The type that the <see cref="Action"/> takes as a parameter.</typeparam>
    public class CompositePresentationEvent<TPayload> : EventBase
    {
        /// <summary>
        /// Only the getter below assigns this field.
        /// </summary>
        private IDispatcherFacade uiDispatcher;

        private IDispatcherFacade UIDispatcher
        {
            get
            {
                // Created on the first UIThread subscription. DefaultDispatcher discards every
                // call, so UIThread actions are never invoked through it.
                if (uiDispatcher == null)
                {
                    uiDispatcher = new DefaultDispatcher();
                }

                return uiDispatcher;
            }
        }

        /// <summary>
        /// Subscribe a delegate based subscriber with the default <see cref="ThreadOption.PublisherThread"/> option.
        /// <para/>If the <see cref="Action"/> is to be invoked in the UI thread, the subscription should be created on the 
        /// UI thread, as the <see cref="Dispatcher.CurrentDispatcher"/> value on the moment of the action is used to 
        /// dispatch the <see cref="Delegate"/> using <see cref="Dispatcher.BeginInvoke(Delegate, object[])"/>.
        /// </summary>
        /// <param name="action">An action referece to use when invoking the subscriber. Can target a instance method or
        /// a static method.</param>
        /// <returns>A <see cref="SubscriptionToken"/> that uniquely identifies the added subscription.</returns>
        public SubscriptionToken Subscribe(Action<TPayload> action)
        {
            // Only a weak reference to the action's target is kept. An action whose target is
            // referenced nowhere else, such as a lambda that captures locals, can be collected and
            // silently stop receiving events.
            return Subscribe(action, ThreadOption.PublisherThread);
        }

        /// <summary>
        /// Subscribes a delegate based subscriber with the default <see cref="ThreadOption.PublisherThread"/> option
        /// </summary>
        /// <param name="action">An action referece to use when invoking the subscriber. Can target a instance method or
        /// a static method.</param>
        /// <param name="filter">Optional filter.</param>
        /// <returns>A <see cref="SubscriptionToken"/> that uniquely identifies the added subscription.</returns>
        public SubscriptionToken Subscribe(Action<TPayload> action, Predicate<TPayload> filter)
        {
            // The filter is held weakly as well, so the same collection rule applies to it.
            return Subscribe(action, ThreadOption.PublisherThread, false, filter);
        }

        /// <summary>
        /// Subscribe a delegate based subscriber.
        /// <para/>If thread option <see cref="ThreadOption.UIThread"/> is specified, the action 
        /// should be created on the UI thread, as the <see cref="Dispatcher.CurrentDispatcher"/> value on the 
        /// moment of the action is used to dispatch the <see cref="Delegate"/> using <see cref="Dispatcher.BeginInvoke(Delegate, object[])"/>.
        /// </summary>
        /// <param name="action">An action referece to use when invoking the subscriber. Can target a instance method or
        /// a static method.</param>
        /// <param name="threadOption">Specifies on which thread to receive the delegate callback (if running on a UI application).</param>
        /// <returns>A <see cref="SubscriptionToken"/> that uniquely identifies the added subscription.</returns>
        public SubscriptionToken Subscribe(Action<TPayload> action, ThreadOption threadOption)
        {
            // With UIThread, delivery goes through the dispatcher created by UIDispatcher.
            return Subscribe(action, threadOption, false);
        }

        /// <summary>
        /// Subscribe a delegate based subscriber.
        /// The action will be executed on the publisher's thread.
        /// </summary>
        /// <param name="action">An action referece to use when invoking the subscriber. Can target a instance method or
        /// a static method.</param>
        /// <param name="keepSubscriberReferenceAlive">When <see langword="true"/>, the listener's strong reference is kept alive to prevent the Garbage Collector from recycling 
        /// the subscriber if there isn't any strong-reference to it. The default value is <see langword="false"/> for keeping weak references only.</param>
        /// <returns>A <see cref="SubscriptionToken"/> that uniquely identifies the added subscription.</returns>
        public SubscriptionToken Subscribe(Action<TPayload> action, bool keepSubscriberReferenceAlive)
        {
            // With true, the action and its filter are held strongly and stay alive until
            // unsubscribed, even when nothing else references them.
            return Subscribe(action, ThreadOption.PublisherThread, keepSubscriberReferenceAlive);
        }

        /// <summary>
        /// Subscribe a delegate based subscriber.
        /// <para/>If thread option <see cref="ThreadOption.UIThread"/> is specified, the action 
        /// should be created on the UI thread, as the <see cref="Dispatcher.CurrentDispatcher"/> value on the 
        /// moment of the action is used to dispatch the <see cref="Delegate"/> using <see cref="Dispatcher.BeginInvoke(Delegate, object[])"/>.
        /// </summary>
        /// <param name="action">An action referece to use when invoking the subscriber. Can target a instance method or
        /// a static method.</param>
        /// <param name="threadOption">Specifies on which thread to receive the delegate callback (if running on a UI application).</param>
        /// <param name="keepSubscriberReferenceAlive">When <see langword="true"/>, the listener's strong reference is kept alive to prevent the Garbage Collector from recycling 
        /// the subscriber if there isn't any strong-reference to it. The default value is <see langword="false"/> for keeping weak references only.</param>
        /// <returns>A <see cref="SubscriptionToken"/> that uniquely identifies the added subscription.</returns>
        public SubscriptionToken Subscribe(Action<TPayload> action, ThreadOption threadOption, bool keepSubscriberReferenceAlive)
        {
            // A null filter is replaced by one that accepts every payload.
            return Subscribe(action, threadOption, keepSubscriberReferenceAlive, null);
        }

        /// <summary>
        /// Subscribe a delegate based subscriber.
        /// <para/>If thread option <see cref="ThreadOption.UIThread"/> is specified, the action 
        /// should be created on the UI thread, as the <see cref="Dispatcher.CurrentDispatcher"/> value on the 
        /// moment of the action is used to dispatch the <see cref="Delegate"/> using <see cref="Dispatcher.BeginInvoke(Delegate, object[])"/>.
        /// </summary>
        /// <param name="action">An action referece to use when invoking the subscriber. Can target a instance method or
        /// a static method.</param>
        /// <param name="threadOption">Specifies on which thread to receive the delegate callback (if running on a UI application).</param>
        /// <param name="keepSubscriberReferenceAlive">When <see langword="true"/>, the listener's strong reference is kept alive to prevent the Garbage Collector from recycling 
        /// the subscriber if there isn't any strong-reference to it. The default value is <see langword="false"/> for keeping weak references only.</param>
        /// <param name="filter">Optional filter.</param>
        /// <returns>A <see cref="SubscriptionToken"/> that uniquely identifies the added subscription.</returns>
        public SubscriptionToken Subscribe(Action<TPayload> action, ThreadOption threadOption, bool keepSubscriberReferenceAlive, Predicate<TPayload> filter)
        {
            // With keepSubscriberReferenceAlive false, the subscriber receives events only while
            // something else keeps its target alive.
            IDelegateReference actionReference = new DelegateReference(action, keepSubscriberReferenceAlive);

            IDelegateReference filterReference;

            // The accept-all filter is always held strongly; nothing else references it, so a weak
            // reference could let it be collected.
            if (filter != null)
            {
                // The filter follows the same reference mode as the action.
                filterReference = new DelegateReference(filter, keepSubscriberReferenceAlive);
            }
            else
            {
                // Creates an always-true filter when the filter is null. By doing this, we avoid doing 
                // a null verification before evaluating a filter, when publishing
                filterReference = new DelegateReference(new Predicate<TPayload>(delegate { return true; }), true);
            }

            EventSubscription<TPayload> subscription;

            // PublisherThread runs the action inline during Publish, BackgroundThread queues it to
            // the thread pool, and UIThread hands it to the dispatcher facade.
            switch (threadOption)
            {
                case ThreadOption.PublisherThread:
                    subscription = new EventSubscription<TPayload>(actionReference, filterReference);
                    break;

                case ThreadOption.BackgroundThread:
                    subscription = new BackgroundEventSubscription<TPayload>(actionReference, filterReference);
                    break;

                case ThreadOption.UIThread:
                    subscription = new DispatcherEventSubscription<TPayload>(actionReference, filterReference, UIDispatcher);
                    break;

                // Unknown ThreadOption values fall back to inline delivery on the publisher
                // thread.
                default:
                    subscription = new EventSubscription<TPayload>(actionReference, filterReference);
                    break;
            }

            // A fresh Guid makes the token unique, so Unsubscribe(token) and PublishTo reach only
            // this subscription.
            return InternalSubscribe(subscription, Guid.NewGuid());
        }

        /// <summary>
        /// Subscribe a delegate based subscriber with the default <see cref="ThreadOption.PublisherThread"/> option
        /// </summary>
        /// <param name="action">An action referece to use when invoking the subscriber. Can target a instance method or
        /// a static method.</param>
        /// <param name="token">The preexisting token to use for the subscription. Required to prevent memory leaks with persistent subscribers.</param>
        /// <returns>A <see cref="SubscriptionToken"/> that uniquely identifies the added subscription.</returns>
        public SubscriptionToken Subscribe(Action<TPayload> action, Guid token)
        {
            // Several subscriptions may share one token. PublishTo then delivers to all of them,
            // while Unsubscribe(token) removes only the first match.
            return Subscribe(action, ThreadOption.PublisherThread, token);
        }

        /// <summary>
        /// Subscribes a delegate based subscriber with the default <see cref="ThreadOption.PublisherThread"/> option
        /// </summary>
        /// <param name="action">An action referece to use when invoking the subscriber. Can target a instance method or
        /// a static method.</param>
        /// <param name="filter">Optional filter.</param>
        /// <param name="token">The preexisting token to use for the subscription. Required to prevent memory leaks with persistent subscribers.</param>
        /// <returns>A <see cref="SubscriptionToken"/> that uniquely identifies the added subscription.</returns>
        public SubscriptionToken Subscribe(Action<TPayload> action, Predicate<TPayload> filter, Guid token)
        {
            // The filter is held weakly like the action.
            return Subscribe(action, ThreadOption.PublisherThread, false, filter, token);
        }

        /// <summary>
        /// Subscribe a delegate based subscriber.
        /// <para/>If thread option <see cref="ThreadOption.UIThread"/> is specified, the action 
        /// should be created on the UI thread, as the <see cref="Dispatcher.CurrentDispatcher"/> value on the 
        /// moment of the action is used to dispatch the <see cref="Delegate"/> using <see cref="Dispatcher.BeginInvoke(Delegate, object[])"/>.
        /// </summary>
        /// <param name="action">An action referece to use when invoking the subscriber. Can target a instance method or
        /// a static method.</param>
        /// <param name="threadOption">Specifies on which thread to receive the delegate callback (if running on a UI application).</param>
        /// <param name="token">The preexisting token to use for the subscription. Required to prevent memory leaks with persistent subscribers.</param>
        /// <returns>A <see cref="SubscriptionToken"/> that uniquely identifies the added subscription.</returns>
        public SubscriptionToken Subscribe(Action<TPayload> action, ThreadOption threadOption, Guid token)
        {
            return Subscribe(action, threadOption, false, token);
        }

        /// <summary>
        /// Subscribe a delegate based subscriber.
        /// The action will be executed on the publisher's thread.
        /// </summary>
        /// <param name="action">An action referece to use when invoking the subscriber. Can target a instance method or
        /// a static method.</param>
        /// <param name="keepSubscriberReferenceAlive">When <see langword="true"/>, the listener's strong reference is kept alive to prevent the Garbage Collector from recycling 
        /// the subscriber if there isn't any strong-reference to it. The default value is <see langword="false"/> for keeping weak references only.</param>
        /// <param name="token">The preexisting token to use for the subscription. Required to prevent memory leaks with persistent subscribers.</param>
        /// <returns>A <see cref="SubscriptionToken"/> that uniquely identifies the added subscription.</returns>
        public SubscriptionToken Subscribe(Action<TPayload> action, bool keepSubscriberReferenceAlive, Guid token)
        {
            return Subscribe(action, ThreadOption.PublisherThread, keepSubscriberReferenceAlive, token);
        }

        /// <summary>
        /// Subscribe a delegate based subscriber.
        /// <para/>If thread option <see cref="ThreadOption.UIThread"/> is specified, the action 
        /// should be created on the UI thread, as the <see cref="Dispatcher.CurrentDispatcher"/> value on the 
        /// moment of the action is used to dispatch the <see cref="Delegate"/> using <see cref="Dispatcher.BeginInvoke(Delegate, object[])"/>.
        /// </summary>
        /// <param name="action">An action referece to use when invoking the subscriber. Can target a instance method or
        /// a static method.</param>
        /// <param name="threadOption">Specifies on which thread to receive the delegate callback (if running on a UI application).</param>
        /// <param name="keepSubscriberReferenceAlive">When <see langword="true"/>, the listener's strong reference is kept alive to prevent the Garbage Collector from recycling 
        /// the subscriber if there isn't any strong-reference to it. The default value is <see langword="false"/> for keeping weak references only.</param>
        /// <param name="token">The preexisting token to use for the subscription. Required to prevent memory leaks with persistent subscribers.</param>
        /// <returns>A <see cref="SubscriptionToken"/> that uniquely identifies the added subscription.</returns>
        public SubscriptionToken Subscribe(Action<TPayload> action, ThreadOption threadOption, bool keepSubscriberReferenceAlive, Guid token)
        {
            return Subscribe(action, threadOption, keepSubscriberReferenceAlive, null, token);
        }

        /// <summary>
        /// Subscribe a delegate based subscriber.
        /// <para/>If thread option <see cref="ThreadOption.UIThread"/> is specified, the action 
        /// should be created on the UI thread, as the <see cref="Dispatcher.CurrentDispatcher"/> value on the 
        /// moment of the action is used to dispatch the <see cref="Delegate"/> using <see cref="Dispatcher.BeginInvoke(Delegate, object[])"/>.
        /// </summary>
        /// <param name="action">An action referece to use when invoking the subscriber. Can target a instance method or
        /// a static method.</param>
        /// <param name="threadOption">Specifies on which thread to receive the delegate callback (if running on a UI application).</param>
        /// <param name="keepSubscriberReferenceAlive">When <see langword="true"/>, the listener's strong reference is kept alive to prevent the Garbage Collector from recycling 
        /// the subscriber if there isn't any strong-reference to it. The default value is <see langword="false"/> for keeping weak references only.</param>
        /// <param name="filter">Optional filter.</param>
        /// <param name="token">The preexisting token to use for the subscription. Required to prevent memory leaks with persistent subscribers.</param>
        /// <returns>A <see cref="SubscriptionToken"/> that uniquely identifies the added subscription.</returns>
        public SubscriptionToken Subscribe(Action<TPayload> action, ThreadOption threadOption, bool keepSubscriberReferenceAlive, Predicate<TPayload> filter, Guid token)
        {
            // Mirrors the overload without a token; keep the reference and strategy choices of
            // both overloads in step.
            IDelegateReference actionReference = new DelegateReference(action, keepSubscriberReferenceAlive);

            IDelegateReference filterReference;

            if (filter != null)
            {
                filterReference = new DelegateReference(filter, keepSubscriberReferenceAlive);
            }
            else
            {
                // Creates an always-true filter when the filter is null. By doing this, we avoid doing 
                // a null verification before evaluating a filter, when publishing
                filterReference = new DelegateReference(new Predicate<TPayload>(delegate { return true; }), true);
            }

            EventSubscription<TPayload> subscription;

            switch (threadOption)
            {
                case ThreadOption.PublisherThread:
                    subscription = new EventSubscription<TPayload>(actionReference, filterReference);
                    break;

                case ThreadOption.BackgroundThread:
                    subscription = new BackgroundEventSubscription<TPayload>(actionReference, filterReference);
                    break;

                case ThreadOption.UIThread:
                    subscription = new DispatcherEventSubscription<TPayload>(actionReference, filterReference, UIDispatcher);
                    break;

                default:
                    subscription = new EventSubscription<TPayload>(actionReference, filterReference);
                    break;
            }

            // The caller's Guid is used as given, and duplicates are not rejected.
            return InternalSubscribe(subscription, token);
        }

        /// <summary>
        /// Publishes the <see cref="CompositePresentationEvent{TPayload}"/>.
        /// <para/>
        /// Dispatches to each <see cref="IEventSubscription"/>'s <see cref="IEventSubscription.GetExecutionStrategy"/>.
        /// <para/>
        /// If the <see cref="ThreadOption"/> are <see cref="ThreadOption.UIThread"/>, <see cref="ThreadOption.PublisherThread"/> 
        /// or <see cref="ThreadOption.BackgroundThread"/> the action will be invoked accordingly.
        /// <para/> If the caller needs to control the timing for evaluating the filter, the <see cref="IEventSubscription.ListenerExecute"/>
        /// method should be used instead. The <see cref="IEventSubscription.GetExecutionStrategy"/> method value can be used to invoke the 
        /// subscription's Action when necessary.
        /// </summary>
        /// <param name="payload">Message to pass to the subscribers.</param>
        public virtual void Publish(TPayload payload)
        {
            // Inline subscribers run synchronously on the calling thread, newest subscription
            // first. An exception that escapes a strategy stops delivery to the rest and skips
            // pruning.
            InternalPublish(payload);
        }

        /// <summary>
        /// Publishes the <see cref="CompositePresentationEvent{TPayload}"/> to a specific subscriber.
        /// </summary>
        /// <param name="payload">Message to pass to the subscribers.</param>
        /// <param name="token">The token</param>
        public virtual void PublishTo(TPayload payload, Guid token)
        {
            // Only subscriptions created with this token receive the payload; with no match,
            // nothing happens.
            InternalPublish(token, payload);
        }

        /// <summary>
        /// Removes the subscriber matching the <paramref name="subscriber"/> instance. If the instance is not found, 
        /// nothing is removed.
        /// </summary>
        /// <param name="subscriber">The instance of the <see cref="Action"/> that is held in the subscriber list.</param>
        public virtual void Unsubscribe(Action<TPayload> subscriber)
        {
            // Lock the Subscriptions collection to do a "for each" iteration
            lock (Subscriptions)
            {
                // Delegate equality compares target and method, so an equal delegate created
                // elsewhere also matches. Only the first match is removed, and the cast throws if
                // the list holds a subscription of another type.
                IEventSubscription eventSubscription = Subscriptions.Cast<EventSubscription<TPayload>>().FirstOrDefault(evt => evt.Action == subscriber);

                if (eventSubscription != null)
                {
                    Subscriptions.Remove(eventSubscription);
                }
            }
        }

        /// <summary>
        /// Checks if the <paramref name="subscriber"/> instance exists in the subscribers list.
        /// </summary>
        /// <param name="subscriber">The instance of the <see cref="Action"/> that is held in the subscriber list.</param>
        /// <returns><see langword="True"/> if the instance is found, <see langword="false"/> otherwise.</returns>
        public virtual bool Contains(Action<TPayload> subscriber)
        {
            IEventSubscription eventSubscription;

            // Lock the Subscriptions collection to do a "for each" iteration
            lock (Subscriptions)
            {
                // Uses the same delegate equality as Unsubscribe.
                eventSubscription = Subscriptions.Cast<EventSubscription<TPayload>>().FirstOrDefault(evt => evt.Action == subscriber);
            }

            return eventSubscription != null;
        }
    }
}
