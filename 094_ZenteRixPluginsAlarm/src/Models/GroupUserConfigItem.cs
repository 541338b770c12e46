/*
 * Holds the user configuration of one group: an identifier, a source type and three nullable
 * evaluation flags.
 */
using System;

namespace ZenteRix.Plugins.Alarm.Models
{
    internal sealed class GroupUserConfigItem
    {
        public GroupUserConfigItem()
        {
        }

        /// <summary>
        /// Takes plain bools, so items built here never hold null flags; only the parameterless
        /// constructor or the setters leave a flag null. The arguments come in the order manual,
        /// live, load session.
        /// </summary>
        public GroupUserConfigItem(Guid identifier, AlarmSourceType alarmSource, bool evaluateForManual, bool evaluateForLive, bool evaluateForLoadSession)
        {
            this.Identifier = identifier;
            this.AlarmSource = alarmSource;
            this.EvaluateForManual = evaluateForManual;
            this.EvaluateForLive = evaluateForLive;
            this.EvaluateForLoadSession = evaluateForLoadSession;
        }

        public AlarmSourceType AlarmSource { get; set; }

        public bool? EvaluateForLive { get; set; }

        public bool? EvaluateForManual { get; set; }

        public bool? EvaluateForLoadSession { get; set; }

        public Guid Identifier { get; set; }
    }
}
