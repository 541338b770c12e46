/*
 * Abstracts the HTTP transport. Each call takes a QueryUri and, except the existence check, a
 * parser that turns the response stream into a result, either whole through GetAsync and
 * PostFormAsync or as an incremental IRTADataReader. The provider is disposable and holds an
 * access token.
 */
using SELNEVO.RTA.API.StreamParsers;
using System;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace SELNEVO.RTA.API.Net
{
	interface IHttpProvider : IDisposable
	{
		/// <summary>
		/// Returns true if the resource exists and is available.
		/// </summary>
		Task<bool> PeekAsync(QueryUri uri, CancellationToken cancellationToken);
		Task<T> GetAsync<T>(QueryUri uri, ISingleResultStreamParser<T> streamParser, CancellationToken cancellationToken);
		Task<T> PostFormAsync<T>(QueryUri uri, ISingleResultStreamParser<T> streamParser, CancellationToken cancellationToken);
		
		Task<IRTADataReader<T>> GetReaderAsync<T>(QueryUri uri, IMultiResultStreamParser<T> streamParser, CancellationToken cancellationToken);

		void SetAccessToken(string accessToken);
	}
}
