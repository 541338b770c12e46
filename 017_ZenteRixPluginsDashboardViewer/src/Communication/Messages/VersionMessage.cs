/*
 * Holds a protocol message version byte and the server's product version string. MessageHandler
 * passes only ProductVersion on.
 */
namespace ZenteRix.Plugins.Dashboard.Viewer.Communication.Messages
{
	using System;

	internal sealed class VersionMessage
	{
		private readonly byte messageVersion;
		private readonly string productVersion;

		public VersionMessage(byte messageVersion, string productVersion)
		{
			if (productVersion == null)
			{
				throw new ArgumentNullException(nameof(productVersion));
			}

			this.messageVersion = messageVersion;
			this.productVersion = productVersion;
		}

		public byte MessageVersion => this.messageVersion;

		public string ProductVersion => this.productVersion;

		public override string ToString()
		{
			// MessageVersion is left out of the text form.
			return $"VersionMessage(ProductVersion: {this.ProductVersion})";
		}
	}
}
