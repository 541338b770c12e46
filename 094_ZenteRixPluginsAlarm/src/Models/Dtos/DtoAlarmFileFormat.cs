/*
 * Root of the alarm file: a list of alarm definitions and a list of groups. Both lists start empty
 * rather than null.
 */
using System.Collections.Generic;

namespace ZenteRix.Plugins.Alarm.Models.Dtos
{
    internal sealed class DtoAlarmFileFormat
    {
        public DtoAlarmFileFormat()
        {
            Alarms = new List<DtoAlarmDefinition>();
            Groups = new List<DtoAlarmGroup>();
        }

        public IList<DtoAlarmDefinition> Alarms { get; set; }

        public IList<DtoAlarmGroup> Groups { get; set; }
    }
}
