using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Web;
using RENVINIX.OAuth;
using Xunit;

namespace ZenteRix.Tests.P022
{
    public class OAuthPkceClientTests
    {
        [Fact]
        public void Challenge_OfRfc7636AppendixBVerifier_MatchesTheRfc()
        {
            // The challenge is the unpadded base64url form of the verifier's SHA-256.
            Assert.Equal("E9Melhoa2OwvFrEMTJguCHaoeK1t8URWbuGJSstw-cM",
                Pkce.CreateChallenge("dBjftJeZ4CVP-mB92K27uhbUJU1p1r_wW1gFWFOEjXk"));
        }

        [Fact]
        public async Task AuthorizationCode_RoundTrip_ReturnsTokenFromTokenEndpoint()
        {
            // The browser is replaced by an "xdg-open" that records the authorize URI; the test
            // then plays the browser by calling the redirect URI.
            var bin = Directory.CreateTempSubdirectory("p022").FullName;
            var opened = Path.Combine(bin, "opened.txt");
            var opener = Path.Combine(bin, "xdg-open");
            // The script appends its first argument, the authorize URI, to opened.txt. It needs
            // the execute bit to be run from PATH.
            File.WriteAllText(opener, "#!/bin/sh\necho \"$1\" >> \"" + opened + "\"\n");
            File.SetUnixFileMode(opener, UnixFileMode.UserRead | UnixFileMode.UserWrite | UnixFileMode.UserExecute);
            var oldPath = Environment.GetEnvironmentVariable("PATH");
            // Prepended so the fake is found before any other xdg-open. PATH is restored in the
            // finally block.
            Environment.SetEnvironmentVariable("PATH", bin + ":" + oldPath);

            var redirectUri = new Uri($"http://127.0.0.1:{P056.TcpListenerRecordingTests.FreePort()}/callback/");
            var tokenUri = new Uri($"http://127.0.0.1:{P056.TcpListenerRecordingTests.FreePort()}/token/");
            // Assigned from the authorize URI before the redirect is called, and the token
            // endpoint only compares it after that request arrives.
            string challenge = null;
            using var tokenEndpoint = new HttpListener();
            tokenEndpoint.Prefixes.Add(tokenUri.ToString());
            tokenEndpoint.Start();
            var served = Task.Run(async () =>
            {
                var context = await tokenEndpoint.GetContextAsync();
                var form = HttpUtility.ParseQueryString(await new StreamReader(context.Request.InputStream).ReadToEndAsync());
                // The token request must carry every expected field, and its verifier must hash to
                // the challenge that was sent in the authorize URI.
                var verified = form["grant_type"] == "authorization_code" && form["code"] == "code-1" &&
                    form["client_id"] == "client-1" && form["redirect_uri"] == redirectUri.ToString() &&
                    S256(form["code_verifier"]) == challenge;
                context.Response.StatusCode = verified ? 200 : 400;
                var body = verified ?
                    "{\"access_token\":\"access-1\",\"token_type\":\"Bearer\",\"expires_in\":3600,\"refresh_token\":\"refresh-1\",\"scope\":\"read\"}" :
                    "{\"error\":\"invalid_grant\"}";
                var bytes = Encoding.UTF8.GetBytes(body);
                await context.Response.OutputStream.WriteAsync(bytes);
                context.Response.Close();
            });

            try
            {
                using var client = new OAuthPkceClient(redirectUri);
                var config = new AuthorizationConfig
                {
                    ClientId = "client-1",
                    AuthorizeUri = new Uri("http://127.0.0.1:1/authorize"),
                    TokenUri = tokenUri,
                    Scope = "read"
                };
                // Not awaited yet: the client finishes only once the redirect below is called, and
                // gives up after 30 s.
                var tokenTask = client.GetAccessTokenAsync(config, null, TimeSpan.FromSeconds(30), CancellationToken.None);

                var deadline = DateTime.UtcNow.AddSeconds(10);
                // Waits up to 10 s for the script to have written the URI.
                while (!File.Exists(opened) && DateTime.UtcNow < deadline)
                {
                    await Task.Delay(50);
                }
                var authorize = HttpUtility.ParseQueryString(new Uri(File.ReadAllText(opened).Trim()).Query);
                Assert.Equal("S256", authorize["code_challenge_method"]);
                challenge = authorize["code_challenge"];

                using var browser = new HttpClient();
                // The state from the authorize URI is sent back along with the code, as a browser
                // would.
                var page = await browser.GetStringAsync($"{redirectUri}?code=code-1&state={authorize["state"]}");
                var token = await tokenTask;
                // Awaiting the endpoint task surfaces any exception it threw.
                await served;

                Assert.Contains("Signed in", page);
                Assert.Equal("access-1", token.Token);
                Assert.Equal("refresh-1", token.RefreshToken);
                Assert.Equal("Bearer", token.TokenType);
                // expires_in is 3600 s, so a bound of 50 minutes leaves slack for the test's own
                // run time.
                Assert.True(token.Expires > DateTime.Now.AddMinutes(50));
            }
            finally
            {
                Environment.SetEnvironmentVariable("PATH", oldPath);
            }
        }

        [Fact]
        public async Task Refresh_RejectedWithInvalidGrant_ThrowsRefreshTokenException()
        {
            var tokenUri = new Uri($"http://127.0.0.1:{P056.TcpListenerRecordingTests.FreePort()}/token/");
            using var tokenEndpoint = new HttpListener();
            tokenEndpoint.Prefixes.Add(tokenUri.ToString());
            tokenEndpoint.Start();
            var served = Task.Run(async () =>
            {
                var context = await tokenEndpoint.GetContextAsync();
                context.Response.StatusCode = 400;
                await context.Response.OutputStream.WriteAsync(Encoding.UTF8.GetBytes("{\"error\":\"invalid_grant\"}"));
                context.Response.Close();
            });

            using var client = new OAuthPkceClient(new Uri($"http://127.0.0.1:{P056.TcpListenerRecordingTests.FreePort()}/callback/"));
            var expired = new OAuthAccessToken { ClientId = "client-1", TokenUri = tokenUri, RefreshToken = "refresh-1" };

            await Assert.ThrowsAsync<AuthorizationRefreshTokenException>(() => client.RefreshAccessTokenAsync(expired, CancellationToken.None));
            await served;
        }

        [Fact]
        public async Task Refresh_OfATokenWithPlusAndSlash_SendsTheTokenUnchanged()
        {
            var tokenUri = new Uri($"http://127.0.0.1:{P056.TcpListenerRecordingTests.FreePort()}/token/");
            using var tokenEndpoint = new HttpListener();
            tokenEndpoint.Prefixes.Add(tokenUri.ToString());
            tokenEndpoint.Start();
            var served = Task.Run(async () =>
            {
                var context = await tokenEndpoint.GetContextAsync();
                var form = HttpUtility.ParseQueryString(await new StreamReader(context.Request.InputStream).ReadToEndAsync());
                // The form is decoded with '+' read as a space, so an unencoded token would arrive
                // as "r 1/2=" and get 400.
                var verified = form["refresh_token"] == "r+1/2=";
                context.Response.StatusCode = verified ? 200 : 400;
                await context.Response.OutputStream.WriteAsync(Encoding.UTF8.GetBytes(verified ? "{\"access_token\":\"access-2\"}" : "{\"error\":\"invalid_grant\"}"));
                context.Response.Close();
            });

            using var client = new OAuthPkceClient(new Uri($"http://127.0.0.1:{P056.TcpListenerRecordingTests.FreePort()}/callback/"));
            var expired = new OAuthAccessToken { ClientId = "client-1", TokenUri = tokenUri, RefreshToken = "r+1/2=" };

            Assert.Equal("access-2", (await client.RefreshAccessTokenAsync(expired, CancellationToken.None)).Token);
            await served;
        }

        /// <summary>
        /// Base64url without padding. A missing verifier is hashed instead of throwing, so it just
        /// fails the comparison.
        /// </summary>
        private static string S256(string verifier)
        {
            var hash = SHA256.HashData(Encoding.ASCII.GetBytes(verifier ?? ""));
            return Convert.ToBase64String(hash).TrimEnd('=').Replace('+', '-').Replace('/', '_');
        }
    }
}
