using System.Collections.Generic;

namespace ZenteRix.Plugins.Alarm.Models
{
    /// <summary>
    /// The groups and alarm definitions read from, or written to, one alarm file.
    /// </summary>
    internal sealed class AlarmFileContent
    {
        public IEnumerable<AlarmGroup> Groups { get; set; }

        public IEnumerable<AlarmDefinition> Definitions { get; set; }
    }
}
