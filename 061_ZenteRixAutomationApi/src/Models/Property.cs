/*
 * COM-visible data contract that describes one named property: its category, description, display
 * name, read-only flag and the assembly-qualified name of its type, held as a string. Every string
 * starts empty, and IsReadOnly starts false.
 */
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using ZenteRix.Automation.Api.Models.Interfaces;

namespace ZenteRix.Automation.Api.Models
{
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    [ComDefaultInterface(typeof(IProperty))]
    [DataContract]
    [Guid("ED02E541-1E6A-48B9-BB97-7A94C15D7F29")]
    [ProgId("ATLAS10.Models.Property")]
    public sealed class Property : ModelBase, IProperty
    {
        [DataMember]
        public string Category { get; set; } = string.Empty;

        [DataMember]
        public string Description { get; set; } = string.Empty;

        [DataMember]
        public string DisplayName { get; set; } = string.Empty;

        [DataMember]
        public bool IsReadOnly { get; set; }

        [DataMember]
        public string Name { get; set; } = string.Empty;

        [DataMember]
        public string TypeAssemblyQualifiedName { get; set; } = string.Empty;

        /// <summary>
        /// Empty is a single shared instance. Its setters are public, so changing it affects every
        /// holder.
        /// </summary>
        public static readonly Property Empty = new();
    }
}
