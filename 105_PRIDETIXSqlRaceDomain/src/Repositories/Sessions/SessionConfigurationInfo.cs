/*
 * Plain holder of a configuration set id, channel offset and owner id.
 */
namespace PRIDETIX.SqlRace.Domain.Repositories.Sessions
{
	internal class SessionConfigurationInfo
	{
		public int ConfigurationSetId { get; set; }
		public uint ChannelOffset { get; set; }
		public uint OwnerId { get; set; }
	}
}
