using System.Collections.Generic;

namespace SELNEVO.RDA.Serialization.PulDeserialization
{
    /// <summary>
    /// A parameter unlock list read from a session or a .pul file.
    /// </summary>
    public class ParameterUnlockList : IParameterUnlockList
    {
        public UnlockListHeader Header { get; set; }

        public UnlockListOwner Owner { get; set; }

        public IEnumerable<IUnlockedParameter> Parameters { get; set; }
    }
}
