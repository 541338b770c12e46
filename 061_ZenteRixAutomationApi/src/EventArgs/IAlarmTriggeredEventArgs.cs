using ZenteRix.Automation.Api.Models;

namespace ZenteRix.Automation.Api.EventArgs
{
    /// <summary>
    /// Event data passed when an alarm fires; it carries only the triggered alarm record.
    /// </summary>
    public interface IAlarmTriggeredEventArgs
    {
        /// <summary>
        /// Gets the triggered alarm.
        /// </summary>
        /// <value>The triggered alarm.</value>
        TriggeredAlarm TriggeredAlarm { get; }
    }
}
