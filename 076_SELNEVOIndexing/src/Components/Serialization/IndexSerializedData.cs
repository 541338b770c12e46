/*
 * Wraps the index map in a data contract so DataContractSerializer can persist it.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace SELNEVO.Indexing.Components.Serialization
{
    [DataContract]
    internal class IndexSerializedData
    {
        [DataMember]
        public Dictionary<string, List<string>> index;
    }
}
