using PRIDETIX.SqlRace.Domain.Infrastructure.InversionOfControl;
using PRIDETIX.SqlRace.Messaging.Interface;

namespace PRIDETIX.SqlRace.Domain.Remoting.Serialization
{
    /// <summary>
    /// The session layout of <see cref="SessionSerializerV0"/>, registered at a later message
    /// version: the configuration block and the entities inside it are written in the layouts of
    /// that version.
    /// </summary>
    internal class SessionSerializerV2 : SessionSerializerV0
    {
        public SessionSerializerV2(MessageVersionSerializerFactory factory, MessageVersion messageVersion)
            : base(factory, messageVersion)
        {
        }

        public override ISelectableSerializer BuildNewWith(MessageVersion version)
        {
            return new SessionSerializerV2(Factory, version);
        }
    }
}
