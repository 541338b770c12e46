using System;
using System.Threading;
using System.Threading.Tasks;

namespace RENVINIX.OAuth
{
	/// <summary>
	/// A client that obtains, refreshes and signs out of OAuth access tokens.
	/// </summary>
	public interface IOAuthClient
	{
		/// <summary>
		/// Starts an authorization in the browser and waits for the access token.
		/// </summary>
		Task<OAuthAccessToken> GetAccessTokenAsync(AuthorizationConfig config, PostLoginCallback postLoginCallback, TimeSpan timeout, CancellationToken cancellationToken);

		/// <summary>
		/// Exchanges the refresh token of <paramref name="token"/> for a new access token.
		/// </summary>
		Task<OAuthAccessToken> RefreshAccessTokenAsync(OAuthAccessToken token, CancellationToken cancellationToken);

		/// <summary>
		/// Opens the authorization server's logout page in the browser.
		/// </summary>
		void RequestLogout(Uri logoutUri, string clientId);
	}
}
