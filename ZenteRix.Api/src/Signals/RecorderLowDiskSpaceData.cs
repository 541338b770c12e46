using System;

namespace ZenteRix.Api.Signals
{
    /// <summary>
    /// A recorder whose disk is short of space, and what to do about it if the user agrees.
    /// </summary>
    public sealed class RecorderLowDiskSpaceData
    {
        public RecorderLowDiskSpaceData(string recorderName, long thresholdInMb, Action lowDiskSpaceAction)
        {
            RecorderName = recorderName;
            ThresholdInMb = thresholdInMb;
            LowDiskSpaceAction = lowDiskSpaceAction;
        }

        public string RecorderName { get; }

        public long ThresholdInMb { get; }

        public Action LowDiskSpaceAction { get; }
    }
}
