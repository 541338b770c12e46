/*
 * Declares one method that hands a client an access token.
 */
namespace SELNEVO.RTA.API
{
	public interface IRTAOAuthClient
	{
		void SetAccessToken(string accessToken);
	}
}
