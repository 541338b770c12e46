using System.Threading;
using System.Threading.Tasks;

namespace RENVINIX.OAuth
{
	/// <summary>
	/// Called once the access token has been received, before the browser is shown the result page.
	/// A non-null prompt replaces the default page content.
	/// </summary>
	/// <param name="accessToken">The access token string.</param>
	/// <param name="scope">The scope granted with the token.</param>
	/// <param name="cancellationToken">The cancellation token of the authorization.</param>
	public delegate Task<PostLoginPrompt> PostLoginCallback(string accessToken, string scope, CancellationToken cancellationToken);
}
