/*
 * Holds a parsed PGV in memory and derives summaries from it. Details pairs the body's unit type
 * with the header's application name. GenerateStats groups body parameters by the controller that
 * their first non-Atlas channel definition names. Header and Body may each be null, and both
 * members then fall back to empty values.
 */
using System.Collections.Generic;
using System.Linq;
using PRIDETIX.SqlRace.Enumerators;

namespace PRIDETIX.SqlRace.Domain.LoggingConfigProcessing
{
    /// <summary>
    /// The Pgv. This is the class used to represent the parsed Pgv in memory
    /// </summary>
    internal sealed class Pgv
    {
        /// <summary>
        /// Gets or sets the header
        /// </summary>
        internal PgvHeader Header { get; set; }

        /// <summary>
        /// Gets or sets the body
        /// </summary>
        internal PgvBody Body { get; set; }

        /// <summary>
        /// collection of channels contained in the pgv
        /// </summary>
        internal IEnumerable<IChannel> Channels { get; set; }

        public RowChannelMappings RowChannelMappings { get; set; }

        public PgvDetails Details
        {
            get
            {
                // A new PgvDetails is built on every read, so each caller gets a snapshot of the
                // Header and Body as they are at that moment.
                var appName = Header == null ? string.Empty : Header.Application.Name;
                return new PgvDetails(Body == null ? string.Empty : Body.SystemConstants.UnitType, appName);
            }
        }

        public List<Controller> GenerateStats()
        {
            // Keyed by controller id so that parameters sharing a controller merge into one
            // Controller. For ids 3, 3 and 5, the result holds two controllers, and id 3 has two
            // addresses.
            var controllersById = new Dictionary<int, Controller>();
            if (Body != null)
                foreach (var param in Body.Parameters)
                {
                    var addressInformation = GetAddressInformation(param);


                    if (!controllersById.TryGetValue(addressInformation.Id, out var controller))
                    {
                        controller = new Controller(addressInformation.Id);
                        controllersById[addressInformation.Id] = controller;
                    }

                    controller.AddAddress(addressInformation.RowAddress, addressInformation.DataType);
                }

            return controllersById.Values.ToList();
        }

        /// <summary>
        /// Picks the first channel definition whose TypeAtlas is false. Parameters with none are
        /// placed under controller -1 with row address 0 and the default DataType, so they still
        /// appear in the stats.
        /// </summary>
        private ControllerAddress GetAddressInformation(MeasParameter parameter)
        {
            var chanDef = parameter.ChannelDefinitions.FirstOrDefault(x => x.TypeAtlas == false);

            if (chanDef != null)
                return new ControllerAddress(chanDef.Controller, chanDef.RowAddress, parameter.DataType);

            // Default will be controller: -1
            return new ControllerAddress(-1, 0, default(DataType));
        }

        public override string ToString()
        {
            return $"Pgv - Header: {Header}";
        }
    }
}
