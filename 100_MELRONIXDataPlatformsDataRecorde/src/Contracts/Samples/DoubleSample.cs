/*
 * Pairs one double value with its DataStatus; both are fixed at construction.
 */
namespace MELRONIX.DataPlatforms.DataRecorder.Core.Contracts.Samples
{
    public class DoubleSample
    {
        public readonly double Value;
        public readonly DataStatus Status;

        public DoubleSample(double value, DataStatus status)
        {
            Value = value;
            Status = status;
        }
    }
}
