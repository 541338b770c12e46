using System;
using System.Collections.Generic;
using SELNEVO.Core;

namespace PRIDETIX.SqlRace.Domain
{
    /// <summary>
    ///   Arguments that are routed into the <see cref = "ISession" /> events.
    /// </summary>
    public class SessionEventArgs : EventArgs
    {

        /// <summary>
        ///   Initializes a new <see cref = "SessionEventArgs" /> instance.
        /// </summary>
		public SessionEventArgs(SessionEventType eventType, SessionKey sessionKey) : this(eventType, sessionKey, new Dictionary<string, object>(), string.Empty)
        {
        }

        /// <summary>
        ///   Initializes a new <see cref = "SessionEventArgs" /> instance.
        /// </summary>
        public SessionEventArgs(SessionEventType eventType, SessionKey sessionKey, string message) : this(eventType, sessionKey, new Dictionary<string, object>(), message)
        {
        }

        /// <summary>
        ///   Initializes a new <see cref = "SessionEventArgs" /> instance.
        /// </summary>
        public SessionEventArgs(SessionEventType eventType, SessionKey sessionKey, Dictionary<string, object> eventDetails) : this(eventType, sessionKey, eventDetails, string.Empty)
        {
        }

        /// <summary>
        ///   Initializes a new <see cref = "SessionEventArgs" /> instance.
        /// </summary>
        public SessionEventArgs(SessionEventType eventType, SessionKey sessionKey, Dictionary<string, object> eventDetails, string message)
        {
            EventType = eventType;
            SessionKey = sessionKey;
            EventDetails = eventDetails;
            Message = message;
        }

        /// <summary>
        ///   Text associated with the event.
        /// </summary>
		public string Message { get; private set; }

        /// <summary>
        ///   Gets the type of this <see cref = "ISession" /> event.
        /// </summary>
		public SessionEventType EventType { get; private set; }

        /// <summary>
        ///   Gets the id of the <see cref = "ISession" /> sending the event.
        /// </summary>
		public SessionKey SessionKey { get; private set; }

        /// <summary>
        ///   Gets additional details for the event.
        /// </summary>
		public Dictionary<string, object> EventDetails { get; private set; }

        internal T GetProperty<T>(string propertyName)
        {
            Object value;

            // Returns the type's default when the key is absent; a stored value of another type
            // throws InvalidCastException.
            return EventDetails.TryGetValue(propertyName, out value) ? (T)value : default(T);
        }

        /// <summary>
        ///   Returns a string representation of the arguments.
        /// </summary>
        public override string ToString()
        {
            // Shows only the count of event details, not their contents.
            return string.Format("EventType {0}, SessionKey {1}, EventDetails count: {2}", EventType, SessionKey, EventDetails.Count);
        }
    }
}
