namespace MELRONIX.DataPlatforms.Core
{
    /// <summary>
    /// Limits of a bounded buffer. From SoftLimit items on, each write is slowed by a delay that
    /// starts at MinimumDelayMilliseconds and grows by DelayStepMilliseconds up to
    /// MaximumDelayMilliseconds while the buffer stays above HighWaterMarkPercentage of HardLimit.
    /// At HardLimit a write waits, checking every CheckIntervalMilliseconds, until the buffer has
    /// drained to LowWaterMarkPercentage of HardLimit.
    /// </summary>
    public class BoundingOptions
    {
        public BoundingOptions(int softLimit, int hardLimit, int highWaterMarkPercentage, int lowWaterMarkPercentage,
            int maximumDelayMilliseconds, int minimumDelayMilliseconds, int delayStepMilliseconds, int checkIntervalMilliseconds)
        {
            SoftLimit = softLimit;
            HardLimit = hardLimit;
            HighWaterMarkPercentage = highWaterMarkPercentage;
            LowWaterMarkPercentage = lowWaterMarkPercentage;
            MaximumDelayMilliseconds = maximumDelayMilliseconds;
            MinimumDelayMilliseconds = minimumDelayMilliseconds;
            DelayStepMilliseconds = delayStepMilliseconds;
            CheckIntervalMilliseconds = checkIntervalMilliseconds;
        }

        public int SoftLimit { get; }
        public int HardLimit { get; }
        public int HighWaterMarkPercentage { get; }
        public int LowWaterMarkPercentage { get; }
        public int MaximumDelayMilliseconds { get; }
        public int MinimumDelayMilliseconds { get; }
        public int DelayStepMilliseconds { get; }
        public int CheckIntervalMilliseconds { get; }
    }
}
