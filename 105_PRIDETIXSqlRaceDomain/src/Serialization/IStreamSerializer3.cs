/*
 * Stream reads and writes of parameter unlock lists and their uint-keyed checksums.
 */
using System.Collections.Generic;
using System.IO;
using SELNEVO.RDA.Serialization.PulDeserialization;

namespace PRIDETIX.SqlRace.Domain.Serialization
{
    internal interface IStreamSerializer3
    {
        /// <summary>
        /// The Deserialize overloads differ only in their out type, so the declared variable
        /// decides which one is read.
        /// </summary>
        void Deserialize(Stream stream, out IList<IParameterUnlockList> unlockLists);
        void Deserialize(Stream stream, out IList<KeyValuePair<uint, string>> checksums);
        void Serialize(IList<IParameterUnlockList> unlockLists, Stream stream);
        void Serialize(IList<KeyValuePair<uint, string>> checksums, Stream stream);
    }
}
