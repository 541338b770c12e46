namespace RENVINIX.OAuth
{
	/// <summary>
	/// Occurs when the provided refresh token is invalid, expired, revoked.
	/// </summary>
	public class AuthorizationRefreshTokenException : AuthorizationException
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="RENVINIX.OAuth.AuthorizationRefreshTokenException"/> class.
		/// </summary>
		/// <param name="message">The message that describes the error.</param>
		public AuthorizationRefreshTokenException(string message) : base(message, "invalid_grant")
		{ }
	}
}
