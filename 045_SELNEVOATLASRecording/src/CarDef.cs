using System.Collections.Generic;

namespace SELNEVO.ATLAS.Recording
{
    /// <summary>
    /// A car that the Ethernet recorders record from: its name, system type and units.
    /// </summary>
    public class CarDef
    {
        public CarDef(string carName, string systemType, IList<UnitDef> units)
        {
            CarName = carName;
            SystemType = systemType;
            Units = new List<UnitDef>(units);
        }

        public string CarName { get; }

        public string SystemType { get; }

        public IReadOnlyList<UnitDef> Units { get; }
    }
}
