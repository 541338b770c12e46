using System.Runtime.InteropServices;
using ZenteRix.Automation.Api.Enums;

namespace ZenteRix.Automation.Api.Models.Interfaces
{
    /// <summary>
    /// Read-only view of an alarm definition; only RaiseMarker can be set through this interface.
    /// </summary>
    [ComVisible(true)]
    [Guid("F5BEB6AB-6243-4D80-BE41-9A16B07E0F6B")]
    public interface IAlarm
    {
        /// <summary>
        /// Gets the Id of the <see cref="AlarmGroup">group</see> the alarm belongs to.
        /// </summary>
        /// <value>The identifier of the group.</value>
        ObjectId GroupId { get; }

        /// <summary>
        /// Gets the global identifier of the alarm.
        /// </summary>
        /// <value>The global identifier.</value>
        ObjectId Id { get; }

        /// <summary>
        /// Gets the audio warning type.
        /// </summary>
        /// <value>The audio warning.</value>
        AlarmAudioWarningType AudioWarning { get; }

        /// <summary>
        /// Gets a value indicating whether or not the alarm is to be evaluated for live telemetry.
        /// </summary>
        /// <value>
        /// <c>true</c> if the alarm is to be evaluated for live; otherwise, <c>false</c>.
        /// </value>
        /// <remarks>
        /// This only applies when receiving live telemetry.
        /// </remarks>
        bool EvaluateForLive { get; }

        /// <summary>
        /// Gets a value indicating whether or not the alarm is to be evaluated for historical telemetry.
        /// </summary>
        /// <value>
        /// <c>true</c> if the alarm is to be evaluated for load session; otherwise, <c>false</c>.
        /// </value>
        /// <remarks>
        /// This only applies when a session has been loaded (a.k.a., replays).
        /// </remarks>
        bool EvaluateForLoadSession { get; }

        /// <summary>
        /// Gets a value indicating whether or not the alarm is to be evaluated for manually recorded sessions.
        /// </summary>
        /// <value>
        /// <c>true</c> if the alarm is to be evaluated for manual; otherwise, <c>false</c>.
        /// </value>
        bool EvaluateForManual { get; }

        /// <summary>
        /// Gets the logic operator type for how multiple conditions are evaluated.
        /// </summary>
        /// <value>The logic operator.</value>
        AlarmLogicOperatorType LogicOperatorType { get; }

        /// <summary>
        /// Gets the name of the alarm.
        /// </summary>
        /// <value>The name.</value>
        string Name { get; }

        /// <summary>
        /// Gets the alarm conditions that are evaluated.
        /// </summary>
        /// <value>The conditions.</value>
        AlarmConditionBase[] Conditions { get; }

        /// <summary>
        /// Gets the alarm comment.
        /// </summary>
        /// <value>The comment.</value>
        string Comment { get; }

        /// <summary>
        /// Gets a value indicating whether or not the alarm triggers are to be logged.
        /// </summary>
        /// <value>
        ///   <c>true</c> if log; otherwise, <c>false</c>.
        /// </value>
        bool Log { get; }

        /// <summary>
        /// Gets a value indicating whether or not a pop-up is shown to the user.
        /// </summary>
        /// <value>
        ///   <c>true</c> if pop up; otherwise, <c>false</c>.
        /// </value>
        bool PopUp { get; }

        /// <summary>
        /// Gets the priority of the alarm.
        /// </summary>
        /// <value>The priority.</value>
        AlarmPriorityType Priority { get; }

        /// <summary>
        /// Gets a value indicating whether or not an event is raised.
        /// </summary>
        /// <value><c>true</c> if raising an event; otherwise, <c>false</c>.</value>
        bool RaiseEvent { get; }

        /// <summary>
        /// Gets or sets a value indicating whether or not to add the marker for this alarm.
        /// </summary>
        /// <value>
        ///   <c>true</c> if raise marker; otherwise, <c>false</c>.
        /// </value>
        bool RaiseMarker { get; set; }

        /// <summary>
        /// Gets the re-trigger period in seconds.
        /// </summary>
        /// <value>The re trigger period.</value>
        int ReTriggerPeriod { get; }

        /// <summary>
        /// Gets a value indicating whether or not the alarm is suspended after its first occurrence.
        /// </summary>
        /// <value>
        /// <c>true</c> to suspend on first occurrence; otherwise, <c>false</c>.
        /// </value>
        bool SuspendOnFirstOccurrence { get; }

        /// <summary>
        /// Gets the period in seconds that the condition must stay true before triggering.
        /// </summary>
        /// <value>The trigger period.</value>
        int TriggerPeriod { get; }

        /// <summary>
        /// Gets a value indicating whether or not a warning is shown to the user.
        /// </summary>
        /// <value>
        ///   <c>true</c> if warn; otherwise, <c>false</c>.
        /// </value>
        bool Warn { get; }
    }
}
