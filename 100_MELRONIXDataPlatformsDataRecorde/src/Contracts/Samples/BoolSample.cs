/*
 * Pairs one boolean value with its DataStatus; both are fixed at construction.
 */
namespace MELRONIX.DataPlatforms.DataRecorder.Core.Contracts.Samples
{
    public class BoolSample
    {
        public readonly bool Value;
        public readonly DataStatus Status;

        public BoolSample(bool value, DataStatus status)
        {
            Status = status;
            Value = value;
        }
    }
}
