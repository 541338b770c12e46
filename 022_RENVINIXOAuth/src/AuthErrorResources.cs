namespace RENVINIX.OAuth
{
	/// <summary>
	/// Readable text for the error codes of the authorization endpoint (RFC 6749, section 4.1.2.1).
	/// </summary>
	internal static class AuthErrorResources
	{
		/// <summary>
		/// Each property stands for one error code, named after it in Pascal case: invalid_request
		/// gives InvalidRequest. The texts are fixed English.
		/// </summary>
		internal static string InvalidRequest => "The request is missing a required parameter, includes an invalid parameter value, or is otherwise malformed.";

		internal static string UnauthorizedClient => "The client is not authorized to request an authorization code with this method.";

		internal static string AccessDenied => "The resource owner or authorization server denied the request.";

		internal static string UnsupportedResponseType => "The authorization server does not support obtaining an authorization code with this method.";

		internal static string InvalidScope => "The requested scope is invalid, unknown, or malformed.";

		internal static string ServerError => "The authorization server encountered an unexpected condition that prevented it from fulfilling the request.";

		internal static string TemporarilyUnavailable => "The authorization server is currently unable to handle the request. Please try again later.";
	}
}
