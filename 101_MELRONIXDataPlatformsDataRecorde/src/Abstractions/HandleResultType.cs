namespace MELRONIX.DataPlatforms.DataRecorder.SqlRace.Abstractions
{
    /// <summary>
    /// Tells the caller what a handled packet means for session flow and whether it must be resent.
    /// </summary>
    internal enum HandleResultType
    {
        /// <summary>
        /// when current packet for start session
        /// </summary>
        StartSessionResult,
        
        /// <summary>
        /// when receiving data like Laps, Markers, and etc
        /// </summary>
        ProcessingResult,
        
        /// <summary>
        /// when current packet is for closing session
        /// </summary>
        EndSessionResult,
        
        /// <summary>
        /// when activeSessionFramesCount is zero and there is no session to handle in current batch of packet,
        /// it send back the packet until new session starts
        /// </summary>
        RetryResult,
        
        /// <summary>
        /// when there is not enough timestamp data
        /// </summary>
        RejectedResult,
    }
}
