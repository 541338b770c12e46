namespace PRIDETIX.SqlRace.Domain.LoggingConfigProcessing
{
    /// <summary>
    /// Where a measured parameter's samples come from: a controller's row address, or an ATLAS
    /// channel when TypeAtlas is set.
    /// </summary>
    internal sealed class ChannelDefinition
    {
        internal int Controller { get; set; }

        internal uint RowAddress { get; set; }

        internal bool TypeAtlas { get; set; }
    }
}
