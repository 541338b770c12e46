namespace RENVINIX.OAuth
{
	/// <summary>
	/// Represents errors that are encountered while authorizing.
	/// </summary>
	public class AuthorizationException : System.Exception
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="RENVINIX.OAuth.AuthorizationException"/> class.
		/// </summary>
		/// <param name="message">The message that describes the error.</param>
		public AuthorizationException(string message) : base(message)
		{ }

		/// <summary>
		/// Initializes a new instance of the <see cref="RENVINIX.OAuth.AuthorizationException"/> class.
		/// </summary>
		/// <param name="message">The message that describes the error.</param>
		/// <param name="error">The error code returned from an authorization server.</param>
		public AuthorizationException(string message, string error) : base(message)
		{
			// Error stays null in the overloads that take no code, so Message relies on null here
			// rather than on an empty string.
			Error = error;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="RENVINIX.OAuth.AuthorizationException"/> class.
		/// </summary>
		/// <param name="message">The message that describes the error.</param>
		/// <param name="error">The error code returned from an authorization server.</param>
		/// <param name="innerException">Specifies the exception that is the cause of the current exception.</param>
		public AuthorizationException(string message, string error, System.Exception innerException) : base(message, innerException)
		{
			// The inner exception goes to the base class, and the server code is kept apart so
			// callers can match on Error without parsing the message.
			Error = error;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="RENVINIX.OAuth.AuthorizationException"/> class.
		/// </summary>
		/// <param name="message">The message that describes the error.</param>
		/// <param name="innerException">Specifies the exception that is the cause of the current exception.</param>
		public AuthorizationException(string message, System.Exception innerException) : base(message, innerException)
		{ }

		#region Members
		/// <summary>
		/// Gets the error message that is returned from an authorization server.
		/// </summary>
		/// <value>The error message.</value>
		public string Error { get; }

		/// <summary>
		/// Gets a message that describes the current exception.
		/// </summary>
		/// <value>The message.</value>
		public override string Message
		{
			// Only a non-null error code is appended to the message. For example, "Token request
			// failed" with the code "invalid_grant" reads "Token request failed: invalid_grant",
			// while an exception built without a code keeps the base message unchanged.
			get { return Error == null ? base.Message : base.Message + ": " + Error; }
		}
		#endregion
	}
}
