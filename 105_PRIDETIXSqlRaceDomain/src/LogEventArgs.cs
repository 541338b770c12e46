using System;

namespace PRIDETIX.SqlRace.Domain
{
	/// <summary>
	/// Event Arguments for attaching to log events within the SQLRace Library
	/// </summary>
	public class LogEventArgs : EventArgs
	{
		/// <summary>
		/// Both values are fixed at construction and cannot be changed later.
		/// </summary>
		public LogEventArgs(LogEventType logEventType, string message)
		{
			EventType = logEventType;
			
			Message = message;
		}

		#region Public Properties

		/// <summary>
		/// Gets the type of the event being logged
		/// </summary>
		public LogEventType EventType
		{
			get;
			private set;
		}

		/// <summary>
		/// Gets the message to be logged by the logging system
		/// </summary>
		public string Message
		{
			get;
			private set;
		}
		#endregion

		#region ToString Override

		/// <summary>
		/// Returns a textual representation of the contents of the object
		/// </summary>
		/// <returns>Returns a string representing the contents of the log arguments</returns>
		public override string ToString()
		{
			// Every log line starts with "SQLRace:", e.g. an event type Error with message "x"
			// gives "SQLRace: Error: x".
			return string.Format("SQLRace: {0}: {1}", EventType, Message);
		}

		#endregion

	}
}
