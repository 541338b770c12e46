using System.Collections.Generic;

namespace PRIDETIX.SqlRace.Domain.Serialization
{
    /// <summary>
    /// The entities section of a session file as read: the links to child and parent sessions, the
    /// session and lap entities, and the error definitions.
    /// </summary>
    internal class SessionEntityInfo
    {
        public List<ExtendedAssociate> ChildSessions { get; } = new List<ExtendedAssociate>();

        public List<ExtendedAssociate> ParentSessions { get; } = new List<ExtendedAssociate>();

        public IList<SessionDataItem> SessionItems { get; set; }

        public IList<Marker> Markers { get; set; }

        public IList<Constant> Constants { get; set; }

        public IList<Lap> Laps { get; set; }

        public IList<LapDataItem> LapItems { get; set; }

        public IList<LapConstant> LapConstants { get; set; }

        public List<MapBase> Maps { get; set; }

        public List<LapMapBase> LapMaps { get; set; }

        public List<ErrorDefinition> ErrorDefinitions { get; } = new List<ErrorDefinition>();
    }
}
