using SELNEVO.Core;
using PRIDETIX.SqlRace.Messaging.Interface;

namespace PRIDETIX.SqlRace.Domain.Remoting.Messages
{
    /// <summary>
    /// The break points and values of a map, sent in answer to a request to populate its data.
    /// </summary>
    internal class PopulateMapDataMessageResponse : MessageBase
    {
        public PopulateMapDataMessageResponse(SessionKey sessionKey, double[] breakXPoints, double[] breakYPoints, double[] values)
            : base(MessageEntityType.PopulateMapDataMessageResponse, sessionKey)
        {
            BreakXPoints = breakXPoints;
            BreakYPoints = breakYPoints;
            Values = values;
        }

        public double[] BreakXPoints { get; }

        public double[] BreakYPoints { get; }

        public double[] Values { get; }
    }
}
