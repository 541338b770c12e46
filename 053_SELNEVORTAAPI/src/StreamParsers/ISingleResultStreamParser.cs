using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace SELNEVO.RTA.API.StreamParsers
{
	/// <summary>
	/// This interface represents a stream parser which will read the entire stream.
	/// </summary>
	interface ISingleResultStreamParser<T>
	{
		/// <summary>
		/// Media types this parser accepts for a response.
		/// </summary>
		IEnumerable<string> MediaTypes { get; }

		/// <summary>
		/// Reads the whole stream into one result.
		/// </summary>
		Task<T> ReadAsync(Stream stream, string mediaType, CancellationToken cancellationToken);
	}
}
