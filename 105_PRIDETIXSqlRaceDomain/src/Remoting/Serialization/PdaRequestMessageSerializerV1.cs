using PRIDETIX.SqlRace.Messaging.Interface;

namespace PRIDETIX.SqlRace.Domain.Remoting.Serialization
{
    /// <summary>
    /// The data request layout of <see cref="PdaRequestMessageSerializer"/>, registered at Version1.
    /// </summary>
    internal class PdaRequestMessageSerializerV1 : PdaRequestMessageSerializer
    {
        public override MessageVersion MessageVersion => MessageVersion.Version1;
    }
}
