using PRIDETIX.SqlRace.Messaging.Interface;

namespace PRIDETIX.SqlRace.Domain.Remoting.Serialization
{
    /// <summary>
    /// The data response layout of <see cref="PdaRequestMessageResponseSerializer"/>, registered at
    /// Version8.
    /// </summary>
    internal class PdaRequestMessageResponseSerializerV2 : PdaRequestMessageResponseSerializer
    {
        public override MessageVersion MessageVersion => MessageVersion.Version8;
    }
}
