/*
 * Pairs one string value with its DataStatus; both are fixed at construction.
 */
namespace MELRONIX.DataPlatforms.DataRecorder.Core.Contracts.Samples
{
    public class StringSample
    {
        public readonly string Value;
        public readonly DataStatus Status;

        public StringSample(string value, DataStatus status)
        {
            Value = value;
            Status = status;
        }
    }
}
