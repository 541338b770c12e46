using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using ZenteRix.Automation.Api.Models.Interfaces;

namespace ZenteRix.Automation.Api.Models
{
    /// <summary>
    /// Describes an instance of an object.
    /// </summary>
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    [ComDefaultInterface(typeof(IValue))]
    [Guid("4C0AD20D-E22C-408A-AE33-6FBDEB9B7019")]
    [ProgId("ATLAS10.Models.Value")]
    [DataContract]
    public sealed class Value : ModelBase, IValue
    {
        /// <summary>
        /// Returned for null input by both factory methods; it holds empty strings for Data and
        /// type name.
        /// </summary>
        public static readonly Value Empty = new Value();

        /// <summary>
        /// Creates an instance of <see cref="Value" /> with data and type from the given <see cref="object" />.
        /// </summary>
        /// <param name="instance">The instance object.</param>
        /// <returns>An instance of <see cref="Value" /> or <see cref="Empty" />.</returns>
        public static Value CreateFromInstance(object instance)
        {
            // Null maps to Empty rather than a Value with null Data, so GetInstance on the result
            // returns null because the empty type name resolves to no type.
            if (instance == null)
                return Empty;

            string data;
            try
            {
                // Invariant-culture conversion keeps the text readable on a machine with another
                // locale, e.g. 1.5 stays "1.5" and not "1,5".
                data = TypeDescriptor.GetConverter(instance).ConvertToInvariantString(instance);
            }
            catch
            {
                // Any converter failure falls back to ToString, whose output may be
                // culture-specific and may not round-trip through GetInstance.
                data = instance.ToString();
            }

            return new Value
            {
                TypeAssemblyQualifiedName = instance.GetType().AssemblyQualifiedName,
                Data = data
            };
        }

        /// <summary>
        /// Creates an instance of <see cref="Value" /> with data from the given <see cref="string" />.
        /// </summary>
        /// <param name="value">The string data.</param>
        /// <returns>An instance of <see cref="Value" /> or <see cref="Empty" />.</returns>
        public static Value CreateFromString(string value)
        {
            // Only Data is set, so TypeAssemblyQualifiedName stays empty and GetInstance returns
            // null for such a value.
            return value == null
                ? Empty
                : new Value
                {
                    Data = value
                };
        }

        /// <summary>
        /// Gets the instance of the value.
        /// </summary>
        /// <returns>Returns an instance or null if not available.</returns>
        public object GetInstance()
        {
            // A null Data can only come from a setter or deserialization, since the default is an
            // empty string.
            if (Data == null)
                return null;

            // The type must be loadable in the receiving process; an unknown assembly-qualified
            // name yields null here rather than an exception.
            var type = Type.GetType(TypeAssemblyQualifiedName);
            if (type == null)
                return null;

            // Conversion errors become null, so callers cannot tell bad data from a missing type.
            try
            {
                return TypeDescriptor.GetConverter(type).ConvertFromInvariantString(Data);
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// The string representation of this <see cref="Value" />.
        /// </summary>
        /// <returns>A <see cref="string" />.</returns>
        public override string ToString()
        {
            return Data;
        }

        /// <summary>
        /// The serialized data of this instance.
        /// </summary>
        [DataMember]
        public string Data { get; set; } = string.Empty;

        [DataMember]
        public string TypeAssemblyQualifiedName { get; set; } = string.Empty;
    }
}
