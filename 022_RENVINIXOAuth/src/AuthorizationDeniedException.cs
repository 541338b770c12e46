namespace RENVINIX.OAuth
{
	/// <summary>
	/// Occurs when the resource owner or authorization server denies the client's authorization request.
	/// </summary>
	public class AuthorizationDeniedException : AuthorizationException
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="RENVINIX.OAuth.AuthorizationDeniedException"/> class.
		/// </summary>
		/// <param name="message">The message that describes the error.</param>
		public AuthorizationDeniedException(string message) : base(message, "access_denied")
		{ }
	}
}
