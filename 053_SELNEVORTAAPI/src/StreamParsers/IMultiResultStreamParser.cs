using SELNEVO.RTA.API.Net;
using System.Collections.Generic;
using System.IO;
using System.Threading;

namespace SELNEVO.RTA.API.StreamParsers
{
	/// <summary>
	/// This interface represents a stream parser which will hold open the
	/// input stream and provide incremental reads.
	/// </summary>
	interface IMultiResultStreamParser<T>
	{
		/// <summary>
		/// Media types this parser accepts, used to match the response content type.
		/// </summary>
		IEnumerable<string> MediaTypes { get; }

		/// <summary>
		/// The reader owns the stream and reads it incrementally, so the caller must not close it
		/// early.
		/// </summary>
		IRTADataReader<T> ReadStream(Stream stream, string mediaType, CancellationToken cancellationToken);
	}
}
