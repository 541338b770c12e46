using System.Collections.Generic;
using SELNEVO.RDA.Serialization.PulDeserialization;

namespace PRIDETIX.SqlRace.Domain.Repositories.RDA
{
    /// <summary>
    /// The RDA information stored for a session: its parameter unlock lists and, per application
    /// id, the checksum of the application's unlock list.
    /// </summary>
    internal class UnlockListDalResult
    {
        public UnlockListDalResult(IList<IParameterUnlockList> unlockLists, IList<KeyValuePair<uint, string>> checksums)
        {
            UnlockLists = unlockLists;
            Checksums = checksums;
        }

        public IList<IParameterUnlockList> UnlockLists { get; }

        public IList<KeyValuePair<uint, string>> Checksums { get; }
    }
}
