// Stand-in for Microsoft.Xaml.Behaviors.Wpf: a trigger that fires when the element raises the event named by EventName, passing the event's arguments to its actions.
using System;
using System.Reflection;

namespace Microsoft.Xaml.Behaviors
{
    public class EventTrigger : TriggerBase
    {
        private static readonly MethodInfo HandleEventMethod =
            typeof(EventTrigger).GetMethod(nameof(HandleEvent), BindingFlags.Instance | BindingFlags.NonPublic);

        private EventInfo subscribedEvent;
        private Delegate handler;

        public EventTrigger()
        {
            EventName = "Loaded";
        }

        /// <summary>
        /// Read only in OnAttached here, so a later change has no effect; the library moves its
        /// handler to the new event.
        /// </summary>
        public string EventName { get; set; }

        protected override void OnAttached()
        {
            var eventInfo = AssociatedObject.GetType().GetEvent(EventName);
            if (eventInfo == null)
            {
                throw new ArgumentException($"{AssociatedObject.GetType().Name} has no event named '{EventName}'.");
            }

            handler = Delegate.CreateDelegate(eventInfo.EventHandlerType, this, HandleEventMethod);
            eventInfo.AddEventHandler(AssociatedObject, handler);
            subscribedEvent = eventInfo;
        }

        protected override void OnDetaching()
        {
            subscribedEvent?.RemoveEventHandler(AssociatedObject, handler);
            subscribedEvent = null;
            handler = null;
        }

        private void HandleEvent(object sender, EventArgs eventArgs)
        {
            InvokeActions(eventArgs);
        }
    }
}
