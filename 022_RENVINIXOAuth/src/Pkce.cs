using System;
using System.Security.Cryptography;
using System.Text;

namespace RENVINIX.OAuth
{
	/// <summary>
	/// Proof Key for Code Exchange (RFC 7636): random code verifiers with their S256 challenges,
	/// and random state values for the redirect.
	/// </summary>
	internal sealed class Pkce : IDisposable
	{
		private const string ChallengeMethod = "S256";
		private const int VerifierBytes = 32;
		private const int StateBytes = 16;

		private readonly RandomNumberGenerator random = RandomNumberGenerator.Create();

		/// <summary>
		/// A random value that ties the redirect back to its pending authorization.
		/// </summary>
		public string CreateRedirectState()
		{
			return Base64UrlEncode(RandomBytes(StateBytes));
		}

		/// <summary>
		/// A random code verifier (43 characters of the unreserved set) with its S256 challenge.
		/// </summary>
		public (string codeChallenge, string codeChallengeMethod, string codeVerifier) CreateCode()
		{
			var codeVerifier = Base64UrlEncode(RandomBytes(VerifierBytes));
			return (CreateChallenge(codeVerifier), ChallengeMethod, codeVerifier);
		}

		/// <summary>
		/// BASE64URL-ENCODE(SHA256(ASCII(code_verifier))).
		/// </summary>
		internal static string CreateChallenge(string codeVerifier)
		{
			using (var sha256 = SHA256.Create())
			{
				return Base64UrlEncode(sha256.ComputeHash(Encoding.ASCII.GetBytes(codeVerifier)));
			}
		}

		public void Dispose()
		{
			random.Dispose();
		}

		private byte[] RandomBytes(int count)
		{
			var bytes = new byte[count];
			random.GetBytes(bytes);
			return bytes;
		}

		private static string Base64UrlEncode(byte[] bytes)
		{
			return Convert.ToBase64String(bytes).TrimEnd('=').Replace('+', '-').Replace('/', '_');
		}
	}
}
