using System.Collections.Generic;
using SELNEVO.Utilities.Interfaces;

namespace SELNEVO.RDA.Serialization.PulDeserialization
{
    public class UnlockedParameter : IUnlockedParameter
    {
        public string ParameterName { get; set; }

        public string ParameterType { get; set; }

        public IEnumerable<IMember> UnlockedTo { get; set; }
    }
}
