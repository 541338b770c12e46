namespace SELNEVO.ATLAS.Recording
{
    /// <summary>
    /// Records the data that a car's units logged, offloaded from them over Ethernet.
    /// </summary>
    public sealed class EthernetOffloadRecorder : EthernetRecorderModule
    {
        internal EthernetOffloadRecorder()
            : base("Ethernet offload recorder")
        {
        }

        /// <summary>
        /// An offload starts when asked, not on its own.
        /// </summary>
        public override bool AutoRecordAvailable => false;
    }
}
