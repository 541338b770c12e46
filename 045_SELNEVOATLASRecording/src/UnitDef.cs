namespace SELNEVO.ATLAS.Recording
{
    /// <summary>
    /// A telemetry unit of a car: its system type and the address it answers on.
    /// </summary>
    public class UnitDef
    {
        public UnitDef(string unitType, string unitIP)
        {
            UnitType = unitType;
            UnitIP = unitIP;
        }

        public string UnitType { get; }

        public string UnitIP { get; }
    }
}
