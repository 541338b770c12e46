using PRIDETIX.SqlRace.Messaging.Interface;

namespace PRIDETIX.SqlRace.Domain.Remoting.Serialization
{
    /// <summary>
    /// The data request layout of <see cref="PdaRequestMessageSerializer"/>, registered at Version8.
    /// </summary>
    internal class PdaRequestMessageSerializerV2 : PdaRequestMessageSerializer
    {
        public override MessageVersion MessageVersion => MessageVersion.Version8;
    }
}
