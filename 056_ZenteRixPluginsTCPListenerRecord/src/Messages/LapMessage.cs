/*
 * Immutable lap message with the values that are passed straight to ProcessData.AddLap: start
 * time, lap number, trigger source, name and a flag for fastest-lap counting.
 */
namespace ZenteRix.Plugins.TCPListenerRecorder.Messages
{
    internal sealed class LapMessage
    {
        public LapMessage(long startTime, short number, byte triggerSource, string name, bool countForFastestLap)
        {
            StartTime = startTime;
            Number = number;
            TriggerSource = triggerSource;
            Name = name;
            CountForFastestLap = countForFastestLap;
        }

        public bool CountForFastestLap { get; }

        public string Name { get; }

        public short Number { get; }

        public long StartTime { get; }

        public byte TriggerSource { get; }
    }
}
