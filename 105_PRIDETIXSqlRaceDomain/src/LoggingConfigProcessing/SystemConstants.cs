/*
 * Holds the given constant list as passed and takes UnitType from the first constant named SYMBOL.
 * UnitType is null when no such constant exists, and it can be reassigned afterwards.
 */
using System.Collections.Generic;
using System.Linq;

namespace PRIDETIX.SqlRace.Domain.LoggingConfigProcessing
{
    internal class SystemConstants
    {
        public SystemConstants(List<SystemConstant> constants)
        {
            Constants = constants;
            var unittypeConstant = constants.FirstOrDefault(x => x.Name == "SYMBOL");
            UnitType = unittypeConstant == null ? null : unittypeConstant.Value;
        }

        public List<SystemConstant> Constants { get; private set; }

        public string UnitType { get; set; }
    }
}
