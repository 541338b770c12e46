using System.Collections.Generic;

namespace SELNEVO.RDA.Serialization.PulDeserialization
{
    /// <summary>
    /// A parameter unlock list (.pul): which parameters of an application are unlocked, and to
    /// whom, for remote data access.
    /// </summary>
    public interface IParameterUnlockList
    {
        UnlockListHeader Header { get; set; }

        UnlockListOwner Owner { get; set; }

        IEnumerable<IUnlockedParameter> Parameters { get; set; }
    }
}
