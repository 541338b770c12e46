using PRIDETIX.SqlRace.Messaging.Interface;

namespace PRIDETIX.SqlRace.Domain.Remoting.Serialization
{
    /// <summary>
    /// The data request layout of <see cref="PdaRequestMessageSerializer"/>, registered at Version21.
    /// </summary>
    internal class PdaRequestMessageSerializerV4 : PdaRequestMessageSerializer
    {
        public override MessageVersion MessageVersion => MessageVersion.Version21;
    }
}
