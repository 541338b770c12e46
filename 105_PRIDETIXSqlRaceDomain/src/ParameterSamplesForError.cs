/*
 * Bundles one parameter's identifier, its parallel timestamp, value and data-status arrays, and an
 * error status type. The constructor stores the array references as given, with no length checks.
 */
using SELNEVO.Core;

namespace PRIDETIX.SqlRace.Domain
{
    internal class ParameterSamplesForError
    {
        public ParameterSamplesForError(string identifier, long[] timestamps, double[] data, DataStatusType[] dataStatus, ErrorStatusType statusType)
        {
            Identifier = identifier;
            Timestamps = timestamps;
            Data = data;
            DataStatus = dataStatus;
            StatusType = statusType;
        }


        public string Identifier { get; private set; }

        public long[] Timestamps { get; private set; }

        public double[] Data { get; private set; }

        public DataStatusType[] DataStatus { get; private set; }

        public ErrorStatusType StatusType { get; private set; }
    }
}
