/*
 * Shapes the user configuration as two collections, one item per alarm and one per group. Each
 * item carries an identifier, a source type and the three evaluation flags.
 */
using System.Collections.Generic;

namespace ZenteRix.Plugins.Alarm.Models
{
    internal sealed class AlarmUserConfigContent
    {
        public IEnumerable<AlarmUserConfigItem> Alarms { get; set; }

        public IEnumerable<GroupUserConfigItem> Groups { get; set; }
    }

    internal sealed class AlarmUserConfigItem
    {
        /// <summary>
        /// Leaves every property at its default, for code that fills the item through its setters.
        /// </summary>
        public AlarmUserConfigItem()
        {
        }

        /// <summary>
        /// Takes the flags in the order manual, live, load session, which differs from the property
        /// order, so positional callers must follow this signature.
        /// </summary>
        public AlarmUserConfigItem(System.Guid identifier, System.Guid groupIdentifier, AlarmSourceType alarmSource, bool evaluateForManual, bool evaluateForLive, bool evaluateForLoadSession)
        {
            this.Identifier = identifier;
            this.GroupIdentifier = groupIdentifier;
            this.AlarmSource = alarmSource;
            this.EvaluateForManual = evaluateForManual;
            this.EvaluateForLive = evaluateForLive;
            this.EvaluateForLoadSession = evaluateForLoadSession;
        }

        public AlarmSourceType AlarmSource { get; set; }

        public bool EvaluateForLive { get; set; }

        public bool EvaluateForManual { get; set; }

        public bool EvaluateForLoadSession { get; set; }

        public System.Guid GroupIdentifier { get; set; }

        public System.Guid Identifier { get; set; }
    }
}
