using System;
using System.Collections.Generic;
using System.Linq;
using SELNEVO.Core;
using PRIDETIX.SqlRace.Messaging.Interface;

namespace PRIDETIX.SqlRace.Domain.Remoting.Messages
{
    /// <summary>
    /// The answer to a LoadSessionMessage: the session and the child items read with it.
    /// </summary>
    internal class LoadSessionMessageResponse : MessageBase
    {
        public LoadSessionMessageResponse(Session session, List<Guid> associates, IList<SessionDataItem> sessionItems,
            IList<Marker> markers, IList<Constant> constants, IList<Lap> laps, IList<LapDataItem> lapItems,
            IList<LapConstant> lapConstants, List<MapBase> maps, List<LapMapBase> lapMaps, List<ErrorDefinition> errorDefinitions)
            : base(MessageEntityType.LoadSessionResponse, Guid.Empty)
        {
            Session = session;
            Associates = associates.Select(key => (SessionKey)key).ToList();
            SessionItems = sessionItems;
            Markers = markers;
            Constants = constants;
            Laps = laps;
            LapItems = lapItems;
            LapConstants = lapConstants;
            Maps = maps;
            LapMaps = lapMaps;
            ErrorDefinitions = errorDefinitions;
        }

        public Session Session { get; }

        /// <summary>
        /// The keys of the associated sessions, read as Guids.
        /// </summary>
        public IList<SessionKey> Associates { get; }

        /// <summary>
        /// Associates with their extra details, filled by the serializers whose format carries
        /// them; empty otherwise.
        /// </summary>
        public IList<ExtendedAssociate> ExtendedAssociates { get; set; } = new List<ExtendedAssociate>();

        public IList<SessionDataItem> SessionItems { get; }

        public IList<Marker> Markers { get; }

        public IList<Constant> Constants { get; }

        public IList<Lap> Laps { get; }

        public IList<LapDataItem> LapItems { get; }

        public IList<LapConstant> LapConstants { get; }

        public List<MapBase> Maps { get; }

        public List<LapMapBase> LapMaps { get; }

        public List<ErrorDefinition> ErrorDefinitions { get; }
    }
}
