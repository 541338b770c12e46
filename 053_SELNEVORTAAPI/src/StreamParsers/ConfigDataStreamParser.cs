using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using SELNEVO.RTA.Model.Config;

namespace SELNEVO.RTA.API.StreamParsers
{
	/// <summary>
	/// Reads a whole configuration response; its media type gives the configuration format.
	/// </summary>
	internal sealed class ConfigDataStreamParser : ISingleResultStreamParser<ConfigData>
	{
		/// <summary>
		/// Both formats are sent as Accept types; the Content-Type the server chooses decides the
		/// format.
		/// </summary>
		public IEnumerable<string> MediaTypes
		{
			get
			{
				yield return Model.Net.MediaTypes.JsonConfig;
				yield return Model.Net.MediaTypes.FastConfig;
			}
		}

		public async Task<ConfigData> ReadAsync(Stream stream, string mediaType, CancellationToken cancellationToken)
		{
			var buffer = new MemoryStream();
			await stream.CopyToAsync(buffer, cancellationToken).ConfigureAwait(false);

			// GetBuffer avoids a copy. The length limits the view to the bytes written, because
			// the underlying array may be larger.
			var bytes = new ReadOnlyMemory<byte>(buffer.GetBuffer(), 0, (int)buffer.Length);
			// An empty body gives ConfigFormat.None whatever the media type.
			if (bytes.IsEmpty)
				return new ConfigData(ConfigFormat.None, bytes);

			ConfigFormat format;
			// Media types compare case-insensitively; a missing or unknown type gives NotMounted.
			if (string.Equals(mediaType, Model.Net.MediaTypes.JsonConfig, StringComparison.OrdinalIgnoreCase))
				format = ConfigFormat.Of2;
			else if (string.Equals(mediaType, Model.Net.MediaTypes.FastConfig, StringComparison.OrdinalIgnoreCase))
				format = ConfigFormat.FastConfig;
			else
				format = ConfigFormat.NotMounted;

			return new ConfigData(format, bytes);
		}
	}
}
