using PRIDETIX.SqlRace.Domain.Infrastructure.InversionOfControl;
using PRIDETIX.SqlRace.Messaging.Interface;

namespace PRIDETIX.SqlRace.Domain.Remoting.Serialization
{
    /// <summary>
    /// The summary layout of <see cref="SessionSummarySerializer"/> with the session's time zone
    /// added after the server end point.
    /// </summary>
    internal class SessionSummarySerializerV2 : SessionSummarySerializer
    {
        public SessionSummarySerializerV2(MessageVersionSerializerFactory factory, MessageVersion messageVersion)
            : base(factory, messageVersion)
        {
        }

        protected override bool CarriesTimeZone => true;

        public override ISelectableSerializer BuildNewWith(MessageVersion version)
        {
            return new SessionSummarySerializerV2(Factory, version);
        }
    }
}
