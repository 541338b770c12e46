/*
 * Pairs one 32-bit integer value with its DataStatus; both are fixed at construction.
 */
namespace MELRONIX.DataPlatforms.DataRecorder.Core.Contracts.Samples
{
    public class Int32Sample
    {
        public readonly int Value;
        public readonly DataStatus Status;

        public Int32Sample(int value, DataStatus status)
        {
            Value = value;
            Status = status;
        }
    }
}
