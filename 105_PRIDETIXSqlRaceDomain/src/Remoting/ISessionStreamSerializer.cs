using System.Collections.Generic;
using System.IO;

namespace PRIDETIX.SqlRace.Domain.Remoting
{
    /// <summary>
    /// Serializes a <see cref="Session"/> to and from a <see cref="Stream" />.
    /// </summary>
    internal interface ISessionStreamSerializer
    {
        /// <summary>
        /// Deserializes the specified binary data.
        /// </summary>
        /// <param name="stream">The binary data.</param>
        /// <param name="associates">The session associations.</param>
        /// <returns>An object that contains the data from the binary array.</returns>
        Session Deserialize(Stream stream, out List<System.Guid> associates, out IList<SessionDataItem> sessionItems,
                            out IList<Marker> markers, out IList<Constant> constants, out IList<Lap> laps,
                            out IList<LapDataItem> lapItems, out IList<LapConstant> lapConstants,
                            out List<MapBase> maps, out List<LapMapBase> lapMaps, out List<ErrorDefinition> errorDefinitions);

        /// <summary>
        /// Serializes the specified data into a binary format.
        /// </summary>
        /// <param name="item">The item to serialize.</param>
        void Serialize(Session item, Stream stream);	
    }
}
