/*
 * Looks up the positions of the ConfigurationSetId and ChannelOffset columns once, so later reads
 * can use ordinals instead of names.
 */
using System.Data;

namespace PRIDETIX.SqlRace.Domain.Repositories.Sessions
{
	internal class SessionConfigurationSetOrdinals
	{
		private readonly int configSetId;
		private readonly int channelOffset;

		/// <summary>
		/// A record lacking either column makes GetOrdinal, and so this constructor, throw.
		/// </summary>
		public SessionConfigurationSetOrdinals(IDataRecord reader)
		{
			configSetId = reader.GetOrdinal("ConfigurationSetId");
			channelOffset = reader.GetOrdinal("ChannelOffset");
		}

		public int ConfigSetId
		{
			get { return configSetId; }
		}

		public int ChannelOffset
		{
			get { return channelOffset; }
		}
	}
}
