using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace SELNEVO.RTA.API.StreamParsers
{
	/// <summary>
	/// Reads a whole JSON response body as one <typeparamref name="T"/>.
	/// </summary>
	internal sealed class JsonResultStreamParser<T> : ISingleResultStreamParser<T>
	{
		public IEnumerable<string> MediaTypes
		{
			get
			{
				yield return "application/json";
			}
		}

		public async Task<T> ReadAsync(Stream stream, string mediaType, CancellationToken cancellationToken)
		{
			// The body is buffered first so the deserializer never blocks on the network.
			var buffer = new MemoryStream();
			await stream.CopyToAsync(buffer, cancellationToken).ConfigureAwait(false);
			buffer.Position = 0;

			try
			{
				using (var reader = new JsonTextReader(new StreamReader(buffer, Encoding.UTF8)))
				{
					return new JsonSerializer().Deserialize<T>(reader);
				}
			}
			catch (JsonException ex)
			{
				throw new RTADataException("Response JSON cannot be read as " + typeof(T).Name, ex);
			}
		}
	}
}
