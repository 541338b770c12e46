namespace RENVINIX.OAuth
{
	/// <summary>
	/// Readable text for the error codes of the token endpoint (RFC 6749, section 5.2).
	/// </summary>
	internal static class TokenErrorResources
	{
		internal static string InvalidRequest => "The token request is missing a required parameter, includes an unsupported parameter value, or is otherwise malformed.";

		internal static string InvalidClient => "Client authentication failed.";

		internal static string InvalidGrant => "The authorization code or refresh token is invalid, expired, revoked, or was issued to another client.";

		internal static string UnauthorizedClient => "The client is not authorized to use this authorization grant type.";

		internal static string UnsupportedGrantType => "The authorization grant type is not supported by the authorization server.";

		internal static string InvalidScope => "The requested scope is invalid, unknown, malformed, or exceeds the scope granted by the resource owner.";
	}
}
