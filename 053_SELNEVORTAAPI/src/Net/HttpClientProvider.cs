using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;
using SELNEVO.RTA.API.StreamParsers;

namespace SELNEVO.RTA.API.Net
{
	/// <summary>
	/// <see cref="IHttpProvider"/> over one <see cref="HttpClient"/>. Transport failures become
	/// <see cref="RTANetworkException"/>; unsuccessful status codes become
	/// <see cref="RTAServerException"/>.
	/// </summary>
	internal sealed class HttpClientProvider : IHttpProvider
	{
		private readonly HttpClient client;
		/// <summary>
		/// Volatile, so a token set on one thread is seen by requests built on another.
		/// </summary>
		private volatile string accessToken;

		/// <summary>
		/// This instance owns its HttpClient; Dispose disposes it, including one passed to the
		/// internal constructor.
		/// </summary>
		public HttpClientProvider() : this(new HttpClient())
		{
		}

		internal HttpClientProvider(HttpClient client)
		{
			this.client = client ?? throw new ArgumentNullException(nameof(client));
		}

		public void SetAccessToken(string accessToken)
		{
			this.accessToken = accessToken;
		}

		public void Dispose()
		{
			client.Dispose();
		}

		public async Task<bool> PeekAsync(QueryUri uri, CancellationToken cancellationToken)
		{
			// A HEAD request with headers-only completion: any 2xx means the resource exists, 404
			// means it does not, and any other status throws RTAServerException.
			using (var request = NewRequest(HttpMethod.Head, uri.ToGetRequestUri()))
			using (var response = await SendAsync(request, HttpCompletionOption.ResponseHeadersRead, cancellationToken).ConfigureAwait(false))
			{
				if (response.IsSuccessStatusCode)
					return true;

				if (response.StatusCode == HttpStatusCode.NotFound)
					return false;

				throw new RTAServerException(response.StatusCode, response.ReasonPhrase);
			}
		}

		public Task<T> GetAsync<T>(QueryUri uri, ISingleResultStreamParser<T> streamParser, CancellationToken cancellationToken)
		{
			var request = NewRequest(HttpMethod.Get, uri.ToGetRequestUri());
			return ReadSingleAsync(request, streamParser, cancellationToken);
		}

		public Task<T> PostFormAsync<T>(QueryUri uri, ISingleResultStreamParser<T> streamParser, CancellationToken cancellationToken)
		{
			// ToPostFormUri hands back the form content separately, and it becomes the request
			// body.
			var request = NewRequest(HttpMethod.Post, uri.ToPostFormUri(out var form));
			request.Content = form;
			return ReadSingleAsync(request, streamParser, cancellationToken);
		}

		public async Task<IRTADataReader<T>> GetReaderAsync<T>(QueryUri uri, IMultiResultStreamParser<T> streamParser, CancellationToken cancellationToken)
		{
			using (var request = NewRequest(HttpMethod.Get, uri.ToGetRequestUri()))
			{
				foreach (var mediaType in streamParser.MediaTypes)
					request.Headers.Accept.Add(new MediaTypeWithQualityHeaderValue(mediaType));

				// The response is not in a using block. On success it stays open because the
				// returned reader streams its body; only the failure path below disposes it.
				var response = await SendAsync(request, HttpCompletionOption.ResponseHeadersRead, cancellationToken).ConfigureAwait(false);
				try
				{
					EnsureSuccess(response);
					var stream = await response.Content.ReadAsStreamAsync(cancellationToken).ConfigureAwait(false);

					// The reader owns the body stream; disposing it ends the response.
					return streamParser.ReadStream(stream, response.Content.Headers.ContentType?.MediaType, cancellationToken);
				}
				catch
				{
					// Disposed on any failure, because no reader will take ownership of the body.
					response.Dispose();
					throw;
				}
			}
		}

		private async Task<T> ReadSingleAsync<T>(HttpRequestMessage request, ISingleResultStreamParser<T> streamParser, CancellationToken cancellationToken)
		{
			// The request is disposed when the read finishes, whichever public method built it.
			using (request)
			{
				foreach (var mediaType in streamParser.MediaTypes)
					request.Headers.Accept.Add(new MediaTypeWithQualityHeaderValue(mediaType));

				using (var response = await SendAsync(request, HttpCompletionOption.ResponseHeadersRead, cancellationToken).ConfigureAwait(false))
				{
					// The status is checked before the body is read, so an error body never
					// reaches the parser.
					EnsureSuccess(response);
					try
					{
						using (var stream = await response.Content.ReadAsStreamAsync(cancellationToken).ConfigureAwait(false))
						{
							// Awaited inside the using blocks, so the stream and the response stay
							// open until parsing has finished.
							return await streamParser.ReadAsync(stream, response.Content.Headers.ContentType?.MediaType, cancellationToken).ConfigureAwait(false);
						}
					}
					catch (Exception ex) when (ex is HttpRequestException || ex is IOException)
					{
						// Only read failures become RTANetworkException; parser exceptions of
						// other types pass through unchanged.
						throw new RTANetworkException("RTA response could not be read: " + request.RequestUri, ex);
					}
				}
			}
		}

		private HttpRequestMessage NewRequest(HttpMethod method, Uri uri)
		{
			var request = new HttpRequestMessage(method, uri);
			// The token is read once into a local, so a concurrent SetAccessToken cannot change it
			// between the null check and the header. A null token sends no Authorization header.
			var token = accessToken;
			if (token != null)
				request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", token);

			return request;
		}

		private async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, HttpCompletionOption completionOption, CancellationToken cancellationToken)
		{
			try
			{
				// Only transport errors and HttpClient timeouts are translated; a cancellation
				// requested through the caller's token propagates unchanged.
				return await client.SendAsync(request, completionOption, cancellationToken).ConfigureAwait(false);
			}
			catch (HttpRequestException ex)
			{
				// Transport failures become RTANetworkException carrying the method and the URI.
				throw new RTANetworkException("RTA request failed: " + request.Method + " " + request.RequestUri, ex);
			}
			catch (TaskCanceledException ex) when (!cancellationToken.IsCancellationRequested)
			{
				// HttpClient reports its own timeout as a cancellation.
				throw new RTANetworkException("RTA request timed out: " + request.Method + " " + request.RequestUri, ex);
			}
		}

		/// <summary>
		/// Any non-2xx status throws, including 404, which only PeekAsync treats as a normal
		/// answer.
		/// </summary>
		private static void EnsureSuccess(HttpResponseMessage response)
		{
			if (!response.IsSuccessStatusCode)
				throw new RTAServerException(response.StatusCode, response.ReasonPhrase);
		}
	}
}
