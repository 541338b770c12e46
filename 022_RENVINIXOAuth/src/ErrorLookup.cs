/*
 * Maps OAuth error codes from an authorization server to messages held in resource classes. There
 * is one table for authorization-endpoint codes and one for token-endpoint codes, so a shared code
 * like "invalid_scope" gets a message matching its endpoint.
 */
namespace RENVINIX.OAuth
{
	internal static class ErrorLookup
	{
		internal static string LookupAuthorizationError(string error)
		{
			switch (error)
			{
				case "invalid_request": return AuthErrorResources.InvalidRequest;
				case "unauthorized_client": return AuthErrorResources.UnauthorizedClient;
				case "access_denied": return AuthErrorResources.AccessDenied;
				case "unsupported_response_type": return AuthErrorResources.UnsupportedResponseType;
				case "invalid_scope": return AuthErrorResources.InvalidScope;
				case "server_error": return AuthErrorResources.ServerError;
				case "temporarily_unavailable": return AuthErrorResources.TemporarilyUnavailable;
				default: break;
			}
			// Any code not listed, including null, falls through to here and yields null.
			return null;
		}

		/// <summary>
		/// "invalid_client", "invalid_grant" and "unsupported_grant_type" appear only in this token
		/// table.
		/// </summary>
		internal static string LookupTokenError(string error)
		{
			switch (error)
			{
				case "invalid_request": return TokenErrorResources.InvalidRequest;
				case "invalid_client": return TokenErrorResources.InvalidClient;
				case "invalid_grant": return TokenErrorResources.InvalidGrant;
				case "unauthorized_client": return TokenErrorResources.UnauthorizedClient;
				case "unsupported_grant_type": return TokenErrorResources.UnsupportedGrantType;
				case "invalid_scope": return TokenErrorResources.InvalidScope;
				default: break;
			}
			return null;
		}
	}
}
