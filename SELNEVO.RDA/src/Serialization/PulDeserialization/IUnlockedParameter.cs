using System.Collections.Generic;
using SELNEVO.Utilities.Interfaces;

namespace SELNEVO.RDA.Serialization.PulDeserialization
{
    /// <summary>
    /// One parameter of an unlock list and the parties it is unlocked to.
    /// </summary>
    public interface IUnlockedParameter
    {
        string ParameterName { get; set; }

        string ParameterType { get; set; }

        IEnumerable<IMember> UnlockedTo { get; set; }
    }
}
