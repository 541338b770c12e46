using System;

namespace RENVINIX.OAuth
{
	/// <summary>
	/// Represents an OAuth access token.
	/// </summary>
	public class OAuthAccessToken
	{
		/// <summary>
		/// The Uri of the token endpoint used for retrieval of the access token.
		/// </summary>
		/// <value>The token Uri.</value>
		public Uri TokenUri { get; set; }

		/// <summary>
		/// The client identifier.
		/// </summary>
		/// <value>The client identifier.</value>
		public string ClientId { get; set; }

		/// <summary>
		/// The actual access token string.
		/// </summary>
		/// <value>The access token.</value>
		public string Token { get; set; }

		/// <summary>
		/// The type of token issued by the authorization server. The type is often a "Bearer" type.
		/// </summary>
		/// <value>The type of the token.</value>
		public string TokenType { get; set; }

		/// <summary>
		/// The date and time that the access token expires.
		/// </summary>
		/// <value>The expires date and time.</value>
		public DateTime Expires { get; set; }

		/// <summary>
		/// If the OpenId Connect extension is used, the identity token is returned from the token request.
		/// </summary>
		/// <value>The identifier token.</value>
		public string IdToken { get; set; }

		/// <summary>
		/// The refresh token string.
		/// </summary>
		/// <value>The refresh token.</value>
		public string RefreshToken { get; set; }

		/// <summary>
		/// The applicable scope of the access token.
		/// </summary>
		/// <value>The scope.</value>
		public string Scope { get; set; }

		/// <summary>
		/// Indicates whether an identity token is associated with the access token.
		/// </summary>
		/// <value><c>true</c> if has identity token; otherwise, <c>false</c>.</value>
		public bool HasIdToken => IdToken != null;

		/// <summary>
		/// Indicates whether a refresh token is associated with the access token.
		/// </summary>
		/// <value><c>true</c> if has refresh token; otherwise, <c>false</c>.</value>
		public bool HasRefreshToken => RefreshToken != null;
	}
}
