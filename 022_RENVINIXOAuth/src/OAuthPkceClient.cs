/*
 * Runs an OAuth authorization-code login with PKCE for a desktop app: it opens the system browser
 * at the authorization endpoint and receives the browser's redirect on a local HttpListener. Each
 * GetAccessTokenAsync call stores a PendingAuth under a fresh state value in a shared concurrent
 * dictionary and waits on it. OnRedirect runs as the listener callback: it takes the entry back
 * out by the returned state, exchanges the code through TokenRequestAsync, renders an HTML page to
 * the browser and completes the waiting task. RefreshAccessTokenAsync reuses the same token POST.
 * RequestLogout opens the provider's logout page, and the listener answers that page's redirect
 * back to the "logout" path. Dispose cancels every waiting call and closes the listener, which
 * ends the callback chain.
 */
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Web;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace RENVINIX.OAuth {
    public sealed class OAuthPkceClient :
        IOAuthClient,
        IDisposable {
        /// <summary>
        /// Cancelled by Dispose. Every waiting GetAccessTokenAsync registers on it, and OnRedirect
        /// stops re-arming the listener once it is set.
        /// </summary>
        private readonly CancellationTokenSource globalCancellation;
        private readonly Pkce pkce;
        private readonly HttpListener listener;
        /// <summary>
        /// Keyed by the state value sent to the authorization endpoint. GetAccessTokenAsync adds
        /// entries. OnRedirect removes the one whose state comes back, so each state can be matched
        /// only once.
        /// </summary>
        private readonly ConcurrentDictionary<string, PendingAuth> pending = new ConcurrentDictionary<string, PendingAuth>();
        private readonly Uri redirectUri;
        /// <summary>
        /// The redirect URI with "logout" appended to its path. It is served by the same listener
        /// prefix because it extends the redirect path.
        /// </summary>
        private readonly Uri logoutRedirectUri;

        public OAuthPkceClient(Uri redirectUri) {
            if (redirectUri == null) {
                throw new ArgumentNullException("redirectUri");
            }
            this.redirectUri = redirectUri;
            logoutRedirectUri = MakeLogoutRedirectUri(redirectUri);
            // Validated before anything is allocated, so a relative or non-http(s) URI throws
            // ArgumentException with nothing to clean up.
            var prefix = MakeRedirectListenerPrefix(redirectUri);
            // Stays false if creating or starting the listener throws; the finally block then
            // disposes the Pkce and the token source that were already created.
            var success = false;
            try {
                globalCancellation = new CancellationTokenSource();
                pkce = new Pkce();
                listener = new HttpListener();
                listener.Prefixes.Add(prefix);
                listener.Start();
                // Starts the accept chain. Each OnRedirect call re-arms BeginGetContext, so there
                // is one outstanding accept at a time.
                listener.BeginGetContext(OnRedirect, null);
                success = true;
            } finally {
                if (!success) {
                    pkce?.Dispose();
                    globalCancellation?.Dispose();
                }
            }
        }

        /// <summary>
        /// Cancelling first completes all waiting GetAccessTokenAsync calls as cancelled and stops
        /// OnRedirect from re-arming. Closing the listener makes the outstanding EndGetContext
        /// throw ObjectDisposedException, which OnRedirect treats as shutdown. Errors from either
        /// step are swallowed so the finally block still disposes.
        /// </summary>
        public void Dispose() {
            try {
                globalCancellation?.Cancel();
                listener?.Close();
            } catch (Exception) {
            } finally {
                pkce?.Dispose();
                globalCancellation?.Dispose();
            }
        }

        /// <summary>
        /// Builds the authorize URL, registers a PendingAuth, opens the browser, then waits until
        /// OnRedirect completes it. Timeout becomes TimeoutException. Caller cancellation or
        /// Dispose surfaces as OperationCanceledException.
        /// </summary>
        public async Task<OAuthAccessToken> GetAccessTokenAsync(
            AuthorizationConfig config,
            PostLoginCallback postLoginCallback,
            TimeSpan timeout,
            CancellationToken cancellationToken) {
            if (config == null) {
                throw new ArgumentNullException("config");
            }
            var clientId = config.ClientId ?? throw new ArgumentNullException("ClientId");
            var authorizeUri = config.AuthorizeUri ?? throw new ArgumentNullException("AuthorizeUri");
            var tokenUri = config.TokenUri ?? throw new ArgumentNullException("TokenUri");
            var logoutUri = config.LogoutUri;
            // A missing scope is sent as an empty scope parameter.
            var scope = config.Scope ?? "";
            var redirectState = pkce.CreateRedirectState();
            var (codeChallenge, codeChallengeMethod, codeVerifier) = pkce.CreateCode();
            // Only redirect_uri is escaped; the client id, state, challenge and scope are inserted
            // as given.
            var query = $"response_type=code&redirect_uri={Uri.EscapeDataString(redirectUri.ToString())}&" +
                $"client_id={clientId}&state={redirectState}&code_challenge={codeChallenge}&" +
                $"code_challenge_method={codeChallengeMethod}&scope={scope}";
            var requestUriBuilder = new UriBuilder(authorizeUri);
            // Keeps any query already on the authorize URI and adds these parameters after an
            // ampersand.
            if (requestUriBuilder.Query.Length == 0) {
                requestUriBuilder.Query = query;
            } else {
                requestUriBuilder.Query += "&" + query;
            }
            var pendingAuth = new PendingAuth {
                ClientId = clientId,
                TokenUri = tokenUri,
                LogoutUri = logoutUri,
                CodeVerifier = codeVerifier,
                PostLoginCallback = postLoginCallback,
                CancellationToken = cancellationToken
            };
            // Registered before the browser opens, so even a very fast redirect finds its entry.
            pending[redirectState] = pendingAuth;
            // The browser opens only if neither token is already cancelled. In that case the
            // registrations below cancel the task at once, because Register runs the callback
            // immediately for an already-cancelled token.
            if (!cancellationToken.IsCancellationRequested && !globalCancellation.IsCancellationRequested) {
                LaunchBrowser(requestUriBuilder.Uri);
            }
            // The timeout starts counting here, after the browser launch, and covers all the time
            // the user spends in the browser.
            using (var authTimeoutCancellationSource = new CancellationTokenSource(timeout)) {
                // All three sources call TrySetCanceled, so whichever fires first decides the
                // outcome. Later calls, including a TrySetResult from OnRedirect, have no effect.
                cancellationToken.Register(() => pendingAuth.TrySetCanceled());
                authTimeoutCancellationSource.Token.Register(() => pendingAuth.TrySetCanceled());
                globalCancellation.Token.Register(() => pendingAuth.TrySetCanceled());
                try {
                    var accessToken = await pendingAuth.Task;
                    pending.TryRemove(redirectState, out var pendingAuth1);
                    return accessToken;
                } catch (OperationCanceledException) {
                    // Only the timeout source maps to TimeoutException. Caller cancellation and
                    // Dispose rethrow the cancellation unchanged.
                    if (authTimeoutCancellationSource.IsCancellationRequested) {
                        // Auth timeout cancellation throws a timeout exception (different cancellation source)
                        throw new TimeoutException();
                    } else {
                        throw;
                    }
                }
            }
        }

        /// <summary>
        /// Posts a refresh_token grant to the token endpoint recorded in the token itself, using
        /// its client id.
        /// </summary>
        public async Task<OAuthAccessToken> RefreshAccessTokenAsync(OAuthAccessToken token, CancellationToken cancellationToken) {
            if (token == null) {
                throw new ArgumentNullException("token");
            }
            if (string.IsNullOrEmpty(token.ClientId)) {
                throw new ArgumentNullException("ClientId");
            }
            if (token.TokenUri == null) {
                throw new ArgumentNullException("TokenUri");
            }
            if (!token.HasRefreshToken) {
                throw new InvalidOperationException("No " + token.RefreshToken);
            }
            var parameters = "grant_type=refresh_token&refresh_token=" + Uri.EscapeDataString(token.RefreshToken) + "&client_id=" + token.ClientId;
            try {
                var newToken = await TokenRequestAsync(token.TokenUri, token.ClientId, parameters, cancellationToken);
                // If the response carries no refresh_token, the old one is carried over so the new
                // token can be refreshed again.
                if (newToken.RefreshToken == null) {
                    newToken.RefreshToken = token.RefreshToken;
                }
                return newToken;
            } catch (AuthorizationException e) when (e.Error == "invalid_grant") {
                throw new AuthorizationRefreshTokenException(e.Message);
            }
        }

        /// <summary>
        /// Only opens the browser and does not wait. If the provider redirects to the inserted
        /// logoutRedirectUri, OnRedirect answers with the logout page.
        /// </summary>
        public void RequestLogout(Uri logoutUri, string clientId) {
            if (logoutUri == null) {
                throw new ArgumentNullException("logoutUri");
            }
            if (clientId == null) {
                throw new ArgumentNullException("clientId");
            }
            var fullLogoutUri = MakeFullLogoutUri(logoutUri, clientId);
            LaunchBrowser(fullLogoutUri);
        }

        /// <summary>
        /// Fills the first query parameter that has an empty value with logoutRedirectUri, sets
        /// client_id, and re-encodes every pair. Example: "?returnTo=&amp;x=1" with client "abc"
        /// becomes returnTo=&lt;encoded logout redirect&gt;&amp;x=1&amp;client_id=abc.
        /// </summary>
        private Uri MakeFullLogoutUri(Uri logoutUri, string clientId) {
            if (logoutUri == null) {
                return null;
            }
            var args = HttpUtility.ParseQueryString(logoutUri.Query);
            foreach (var key in args.AllKeys) {
                if (args[key].Length == 0) {
                    args.Set(key, logoutRedirectUri.ToString());
                    break;
                }
            }
            if (clientId != null) {
                args.Set("client_id", clientId);
            }
            // A key with several values yields one pair per value. UrlEncode writes spaces as '+'.
            var query = from key in args.AllKeys from value in args.GetValues(key) select HttpUtility.UrlEncode(key) + "=" + HttpUtility.UrlEncode(value);
            var uri = new UriBuilder(logoutUri) {
                Query = string.Join("&", query)
            }.Uri;
            return uri;
        }

        /// <summary>
        /// Exchanges an authorization code. The code_verifier lets the token endpoint check it
        /// against the challenge sent with the authorize request.
        /// </summary>
        private async Task<OAuthAccessToken> GetAccessTokenAsync(
            Uri tokenUri,
            string clientId,
            string code,
            string codeVerifier,
            CancellationToken cancellationToken) {
            var parameters =
                "grant_type=authorization_code&" +
                $"redirect_uri={Uri.EscapeDataString(redirectUri.ToString())}&" +
                $"code={Uri.EscapeDataString(code)}&code_verifier={codeVerifier}&client_id={clientId}";
            return await TokenRequestAsync(tokenUri, clientId, parameters, cancellationToken);
        }

        /// <summary>
        /// Posts the form to the token endpoint and maps the JSON reply into an OAuthAccessToken.
        /// Every failure leaves as an AuthorizationException.
        /// </summary>
        private static async Task<OAuthAccessToken> TokenRequestAsync(Uri tokenUri, string clientId, string formParameters, CancellationToken cancellationToken) {
            var formParametersBytes = Encoding.ASCII.GetBytes(formParameters);
            // Taken before sending, so Expires is slightly early rather than late. Example:
            // expires_in 3600 at 10:00:00 local time gives 11:00:00, however long the reply took.
            var tokenRequestTime = DateTime.Now;
            var webRequest = WebRequest.CreateHttp(tokenUri);
            webRequest.Method = "POST";
            webRequest.ContentType = "application/x-www-form-urlencoded";
            webRequest.ContentLength = formParametersBytes.Length;
            // The body is fully written before the response is awaited. The cancellation token
            // only affects this write.
            using (var requestStream = webRequest.GetRequestStream()) {
                await requestStream.WriteAsync(formParametersBytes, 0, formParametersBytes.Length, cancellationToken);
            }
            try {
                // HttpWebRequest throws WebException for non-success statuses; that case is
                // handled below.
                var webResponse = await webRequest.GetResponseAsync();
                var json = await ReadWebResponseJsonAsync(webResponse);
                // An empty or missing body gives null here.
                if (json == null) {
                    throw new AuthorizationException($"Failed to get OAuth access token from {tokenUri} (empty response)");
                } else {
                    return new OAuthAccessToken {
                        ClientId = clientId,
                        TokenUri = tokenUri,
                        Token = json["access_token"]?.Value<string>(),
                        TokenType = json["token_type"]?.Value<string>(),
                        IdToken = json["id_token"]?.Value<string>(),
                        RefreshToken = json["refresh_token"]?.Value<string>(),
                        Scope = json["scope"]?.Value<string>() ?? "",
                        Expires = tokenRequestTime.AddSeconds(json["expires_in"]?.Value<int>() ?? 60)
                    };
                }
            } catch (WebException e) {
                // Reads the OAuth "error" field from the failure body. Example:
                // {"error":"invalid_grant"} becomes Error "invalid_grant", which
                // RefreshAccessTokenAsync filters on. Any failure while reading, including no
                // response at all, leaves error null.
                string error;
                try {
                    var responseJson = await ReadWebResponseJsonAsync(e.Response);
                    error = responseJson?["error"]?.Value<string>();
                } catch (Exception) {
                    error = null;
                }
                // The empty-response and non-JSON errors raised inside the try are caught by the
                // next clause instead and wrapped with this generic message.
                throw new AuthorizationException($"Failed to get OAuth access token from {tokenUri}", error, e);
            } catch (Exception e) {
                throw new AuthorizationException($"Failed to get OAuth access token from {tokenUri}", e);
            }
        }

        /// <summary>
        /// async void listener callback: nothing awaits it, so every failure is caught at the end
        /// and passed to the matching pending task.
        /// </summary>
        private async void OnRedirect(IAsyncResult ar) {
            PendingAuth pendingAuth = null;
            try {
                HttpListenerContext context;
                try {
                    // Throws ObjectDisposedException after Dispose closes the listener, which ends
                    // the chain.
                    context = listener.EndGetContext(ar);
                } catch (ObjectDisposedException) {
                    // Ignore cancellation
                    return;
                }
                // Re-armed before handling, so other requests are accepted while this one waits on
                // the token exchange.
                if (!globalCancellation.IsCancellationRequested) {
                    listener.BeginGetContext(OnRedirect, null);
                }
                var requestUri = context.Request.Url;
                // The logout path is checked first. Any path other than logout or redirect, such
                // as a browser's favicon request, gets 404.
                if (requestUri.AbsolutePath == logoutRedirectUri.AbsolutePath) {
                    await RenderPostLogoutPage(context.Response);
                    return;
                } else if (requestUri.AbsolutePath != redirectUri.AbsolutePath) {
                    context.Response.StatusCode = 404;
                    context.Response.Close();
                    return;
                }
                var state = context.Request.QueryString.Get("state");
                if (state != null) {
                    // Removing by state means a replayed redirect with the same state finds no
                    // entry and gets the no-pending page.
                    pending.TryRemove(state, out pendingAuth);
                }
                // Starts as Error with no title or markup. The steps below fill it in so the
                // failure handler renders whatever was decided when a failure happened.
                var prompt = new PostLoginPrompt {
                    Status = PostLoginStatus.Error
                };
                var error = context.Request.QueryString.Get("error");
                // A provider-reported error is shown to the browser first and then thrown, so the
                // outer handler passes it to the pending task if the state matched. access_denied
                // maps to AuthorizationDeniedException.
                if (error != null) {
                    var errorMarkup = ErrorLookup.LookupAuthorizationError(error);
                    prompt.Markup = TemplateResources.GenericErrorMarkup.Replace("{{error_description}}", errorMarkup ?? error);
                    await RenderPostLoginPage(context.Response, prompt.Status, TemplateResources.GenericErrorTitle, prompt.Markup);
                    throw error == "access_denied" ?
                        new AuthorizationDeniedException("Failed to get authorization code") :
                        new AuthorizationException("Failed to get authorization code", error);
                }
                // No state or an unknown state: the browser gets an informational page and no task
                // is completed.
                if (pendingAuth == null) {
                    await RenderPostLoginPage(context.Response, PostLoginStatus.Info, TemplateResources.NoPendingTitle, TemplateResources.NoPendingMarkup);
                    return;
                }
                // A missing code is sent as an empty string. The token endpoint's rejection then
                // flows to the page and the task.
                var code = context.Request.QueryString.Get("code") ?? "";
                try  {
                    OAuthAccessToken token;
                    try {
                        token = await GetAccessTokenAsync(
                            pendingAuth.TokenUri,
                            pendingAuth.ClientId,
                            code,
                            pendingAuth.CodeVerifier,
                            pendingAuth.CancellationToken);
                    } catch (Exception e) {
                        // Uses the lookup for the token endpoint's error code when there is one,
                        // otherwise the exception message.
                        string tokenErrorMarkup = null;
                        if (e is AuthorizationException authorizationException && authorizationException.Error != null) {
                            tokenErrorMarkup = ErrorLookup.LookupTokenError(authorizationException.Error);
                        }
                        prompt.Markup = TemplateResources.GenericErrorMarkup.Replace("{{error_description}}", tokenErrorMarkup ?? e.Message);
                        throw;
                    }
                    // The callback may replace status, title and markup. A null result leaves the
                    // prompt unchanged, so the page falls back to the default title and markup
                    // with the status already set.
                    if (pendingAuth.PostLoginCallback != null) {
                        try {
                            var customPrompt = await pendingAuth.PostLoginCallback(token.Token, token.Scope, pendingAuth.CancellationToken);
                            if (customPrompt != null) {
                                prompt.Status = customPrompt.Status;
                                prompt.Title = customPrompt.Title;
                                prompt.Markup = customPrompt.Markup;
                            }
                        } catch (Exception e) {
                            prompt.Status = PostLoginStatus.Error;
                            prompt.Title = TemplateResources.DefaultCallbackErrorTitle;
                            prompt.Markup = TemplateResources.DefaultCallbackErrorMarkup.Replace("{{error_description}}", e.Message);
                            throw;
                        }
                    } else {
                        prompt.Status = PostLoginStatus.Info;
                        prompt.Title = TemplateResources.DefaultPostLoginTitle;
                        prompt.Markup = TemplateResources.DefaultPostLoginMarkup;
                    }
                    // The page is sent before TrySetResult, so the browser gets its response
                    // before the waiting caller resumes.
                    await RenderPostLoginPage(
                        context.Response,
                        prompt.Status,
                        prompt.Title ?? TemplateResources.DefaultPostLoginTitle,
                        prompt.Markup ?? TemplateResources.DefaultPostLoginMarkup,
                        MakeFullLogoutUri(pendingAuth.LogoutUri, pendingAuth.ClientId));
                    pendingAuth.TrySetResult(token);
                } catch (Exception e) {
                    // Markup already set by the failing step takes precedence over this generic
                    // message.
                    var message = TemplateResources.GenericErrorMarkup.Replace("{{error_description}}", e.Message);
                    await RenderPostLoginPage(
                        context.Response,
                        prompt.Status,
                        prompt.Title ?? TemplateResources.GenericErrorTitle,
                        prompt.Markup ?? message,
                        MakeFullLogoutUri(pendingAuth.LogoutUri, pendingAuth.ClientId));
                    // Rethrown so the outer handlers complete the pending task with the failure.
                    throw;
                }
            } catch (AuthorizationException e) {
                pendingAuth?.TrySetException(e);
            } catch (Exception e) {
                var message = "Authorization failed: " + e.Message;
                pendingAuth?.TrySetException(new AuthorizationException(message, e));
            }
        }

        /// <summary>
        /// Fills the shared page template. The logout link is shown only when a full logout URI was
        /// built, which needs a LogoutUri in the config.
        /// </summary>
        private async Task RenderPostLoginPage(HttpListenerResponse response, PostLoginStatus status, string title, string markup, Uri fullLogoutUri = null) {
            var page = TemplateResources.CallbackPageTemplate;
            page = page.Replace("{{title}}", title);
            page = page.Replace("{{heading}}", title);
            page = page.Replace("{{markup}}", markup);
            page = page.Replace("{{logout_uri}}", fullLogoutUri?.ToString() ?? "#");
            page = page.Replace("{{logout_visibility}}", fullLogoutUri != null ? "inherit" : "hidden");
            await SendResponse(response, page);
        }

        /// <summary>
        /// Same template with the logout texts and the logout link hidden.
        /// </summary>
        private async Task RenderPostLogoutPage(HttpListenerResponse response) {
             var page = TemplateResources.CallbackPageTemplate;
            page = page.Replace("{{title}}", TemplateResources.LogoutTitle);
            page = page.Replace("{{heading}}", TemplateResources.LogoutTitle);
            page = page.Replace("{{markup}}", TemplateResources.LogoutMarkup);
            page = page.Replace("{{logout_uri}}", "#");
            page = page.Replace("{{logout_visibility}}", "hidden");
            await SendResponse(response, page);
        }

        private async Task SendResponse(HttpListenerResponse response, string page) {
            try {
                response.ContentType = "text/html";
                // Disposing the writer flushes and closes the output stream before the response is
                // closed.
                using (var writer = new StreamWriter(response.OutputStream, Encoding.UTF8)) {
                    await writer.WriteAsync(page);
                }
                // Write or close failures, for example a browser that already went away, are
                // swallowed so responding cannot change the login outcome.
                response.Close();
            } catch (Exception) {
                // Ignore responses to bad requests
            }
        }

        private void LaunchBrowser(Uri requestUri) {
            // We need this Process trickery as .NET core doesn't currently support
            // launching the browser
            // See https://github.com/dotnet/corefx/issues/10361
            var process = new Process {
                StartInfo = {
                    UseShellExecute = true,
                    FileName = requestUri.ToString()
                }
            };
            // Any exception from Process.Start propagates to the caller of GetAccessTokenAsync or
            // RequestLogout.
            process.Start();
        }

        /// <summary>
        /// Returns null when there is no stream or the body is empty. Non-JSON content becomes
        /// IOException. Disposing the stream closes the response stream.
        /// </summary>
        private static async Task<JObject> ReadWebResponseJsonAsync(WebResponse response) {
            using (var stream = response.GetResponseStream()) {
                if (stream != null) {
                    using (var reader = new StreamReader(stream, Encoding.UTF8)) {
                        var content = await reader.ReadToEndAsync();
                        if (content.Length > 0) {
                            try {
                                return JObject.Parse(content);
                            } catch (JsonException e) {
                                throw new IOException("Token response is not JSON", e);
                            }
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// The task of this completion source is what GetAccessTokenAsync awaits. The properties
        /// carry what OnRedirect needs for the code exchange. CancellationToken is the caller's
        /// token, also passed to the post-login callback.
        /// </summary>
        private sealed class PendingAuth : TaskCompletionSource<OAuthAccessToken> {
            public Uri TokenUri { get; set; }
            public Uri LogoutUri { get; set; }
            public string ClientId { get; set; }
            public string CodeVerifier { get; set; }
            public PostLoginCallback PostLoginCallback { get; set; }
            public CancellationToken CancellationToken { get; set; }
        }

        private static Uri MakeLogoutRedirectUri(Uri redirectUri) {
            var builder = new UriBuilder(redirectUri);
            // Appends directly to the path, so the separator comes from the redirect path's
            // trailing slash; host, port and query are kept.
            builder.Path += "logout";
            return builder.Uri;
        }

        private static string MakeRedirectListenerPrefix(Uri redirectUri) {
            if (!redirectUri.IsAbsoluteUri) {
                throw new ArgumentException($"{nameof(redirectUri)} is not absolute: {redirectUri}", nameof(redirectUri));
            }
            if (redirectUri.Scheme != "http" && redirectUri.Scheme != "https") {
                throw new ArgumentException($"{nameof(redirectUri)} is not http or https: {redirectUri}", nameof(redirectUri));
            }
            var builder = new UriBuilder {
                Scheme = redirectUri.Scheme,
                Host = redirectUri.Host,
                Port = redirectUri.Port,
                Path = redirectUri.AbsolutePath
            };
            // HttpListener rejects prefixes that do not end in "/", so the redirect path must end
            // with a slash for Prefixes.Add to accept it.
            return builder.Uri.ToString();
        }
    }
}
