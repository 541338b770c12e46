namespace MELRONIX.DataPlatforms.DataRecorder.SqlRace.Abstractions.Dto
{
    /// <summary>
    /// Synchro samples ready to be written to the one channel they belong to.
    /// </summary>
    internal interface ISqlRaceSynchroDto : ISqlRaceDto
    {
        uint ChannelId { get; }
        byte NumberOfSamples { get; }
        uint DeltaScale { get; }
        byte[] Data { get; }
    }
}
