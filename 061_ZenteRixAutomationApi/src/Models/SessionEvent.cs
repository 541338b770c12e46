/*
 * Data contract for one event in a session. It carries a description, a definition number, a group
 * name, a string id, a priority, status text and a long timestamp, and is exposed to COM through
 * ISessionEvent.
 */
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using ZenteRix.Automation.Api.Enums;
using ZenteRix.Automation.Api.Models.Interfaces;

namespace ZenteRix.Automation.Api.Models
{
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    [ComDefaultInterface(typeof(ISessionEvent))]
    [DataContract]
    [Guid("D4E7073B-7F0F-453C-88B5-F05AAF042867")]
    [ProgId("ATLAS10.Models.SessionEvent")]
    public sealed class SessionEvent : ModelBase, ISessionEvent
    {
        [DataMember]
        public string Description { get; set; } = string.Empty;

        /// <summary>
        /// DefinitionId is an int that starts at 0.
        /// </summary>
        [DataMember]
        public int DefinitionId { get; set; }

        /// <summary>
        ///     Gets or sets the event group name.
        /// </summary>
        [DataMember]
        public string GroupName { get; set; } = string.Empty;

        /// <summary>
        /// Unlike the ObjectId identifiers on other models, this Id is free text, and it starts
        /// empty.
        /// </summary>
        [DataMember]
        public string Id { get; set; } = string.Empty;

        /// <summary>
        /// Priority starts at the enum's zero value.
        /// </summary>
        [DataMember]
        public EventPriority Priority { get; set; }

        /// <summary>
        ///     Gets or sets the event status.
        /// </summary>
        [DataMember]
        public string Status { get; set; } = string.Empty;

        [DataMember]
        public long Time { get; set; }

        /// <summary>
        /// Reading widens Time to double. Writing casts to long, which truncates toward zero, so
        /// -2.5 stores -2.
        /// </summary>
        public double TimeVba
        {
            get => Time;
            set => Time = (long)value;
        }

        /// <summary>
        /// Empty is a single shared instance with public setters.
        /// </summary>
        public static readonly SessionEvent Empty = new();
    }
}
