/*
 * COM-visible data contract for a set, carrying a display name, an ObjectId, a name and three int
 * values. Strings start empty and the id starts as ObjectId.Empty.
 */
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using ZenteRix.Automation.Api.Models.Interfaces;

namespace ZenteRix.Automation.Api.Models
{
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    [ComDefaultInterface(typeof(ISet))]
    [DataContract]
    [Guid("A6B0BE0A-5F9F-4380-924E-5E059C507861")]
    [ProgId("ATLAS10.Models.Set")]
    public sealed class Set : ModelBase, ISet
    {
        [DataMember]
        public string DisplayName { get; set; } = string.Empty;

        [DataMember]
        public ObjectId Id { get; set; } = ObjectId.Empty;

        [DataMember]
        public string Name { get; set; } = string.Empty;

        [DataMember]
        public int Number { get; set; }

        /// <summary>
        /// Parameters and Sessions are int values rather than collections, and both start at 0.
        /// </summary>
        [DataMember]
        public int Parameters { get; set; }

        [DataMember]
        public int Sessions { get; set; }

        public static readonly Set Empty = new();
    }
}
