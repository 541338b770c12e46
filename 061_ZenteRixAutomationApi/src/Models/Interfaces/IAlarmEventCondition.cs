using ZenteRix.Automation.Api.Enums;

namespace ZenteRix.Automation.Api.Models.Interfaces
{
    /// <summary>
    /// A condition that matches an alarm event by its string EventId, unlike parameter conditions,
    /// which compare a value.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(true)]
    [System.Runtime.InteropServices.Guid("7B51D5E6-F881-43BC-8949-14CC31ABA6C8")]
    public interface IAlarmEventCondition
    {
        /// <summary>
        /// Gets the identifier of the alarm event.
        /// </summary>
        /// <value>The event identifier.</value>
        string EventId { get; }

        /// <summary>
        /// Gets or sets the type of the condition.
        /// </summary>
        /// <value>The type of the condition.</value>
        AlarmConditionType ConditionType { get; set; }

        /// <summary>
        /// Gets or sets the identifier of the condition.
        /// </summary>
        /// <value>The identifier.</value>
        ObjectId Id { get; set; }
    }
}
