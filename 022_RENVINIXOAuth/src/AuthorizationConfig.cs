namespace RENVINIX.OAuth
{
	/// <summary>
	/// OAuth authorization configuration.
	/// </summary>
	public sealed class AuthorizationConfig
	{
		/// <summary>
		/// The client identifier for use in requesting an access token.
		/// </summary>
		/// <value>The client identifier provided during registration with the authorization server.</value>
		public string ClientId { get; set; }

		/// <summary>
		/// This specifies a Uniform Resource Identifier (URI) to the authorization server's authorization endpoint.
		/// </summary>
		/// <value>The authorize URI.</value>
		public System.Uri AuthorizeUri { get; set; }

		/// <summary>
		/// This specifies a Uniform Resource Identifier (URI) to the authorization server's token endpoint.
		/// </summary>
		/// <value>The token URI.</value>
		public System.Uri TokenUri { get; set; }

		/// <summary>
		/// This specifies a Uniform Resource Identifier (URI) to the authorization server's logout endpoint. Optional.
		/// </summary>
		/// <value>The sign-out URI.</value>
		public System.Uri LogoutUri { get; set; }

		/// <summary>
		/// The scope of the access request.
		/// </summary>
		/// <value>The scope.</value>
		/// <remark>
		/// The scope is expressed in the form of a space-delimited list of case-sensitive strings as defined in Appendix A.4 of the OAuth specification.
		/// </remark>
		public string Scope { get; set; }
	}
}
