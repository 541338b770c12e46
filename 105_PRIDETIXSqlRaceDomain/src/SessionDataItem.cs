using System;
using System.Linq;

namespace PRIDETIX.SqlRace.Domain
{
    /// <summary>
    ///   Class defining the generic item in a session details or session data collection.
    /// </summary>
    public class SessionDataItem : EntityBase
    {
        /// <summary>
        ///   Defines the maximum size of a binary data item in bytes, 50MB.
        /// </summary>
        public const int MaxBinaryItemSize = 52428800;

        /// <summary>
        ///   Constructs a new <see cref = "SessionDataItem" /> instance with a string value.
        /// </summary>
        /// <param name = "name">The name of the item, must be set.</param>
        /// <param name = "value">The value of the item, must be set.</param>
        public SessionDataItem(string name, string value)
            : this(name, (object) value)
        {
        }

        /// <summary>
        ///   Constructs a new <see cref = "SessionDataItem" /> instance with a DateTime value.
        /// </summary>
        /// <param name = "name">The name of the item, must be set.</param>
        /// <param name = "value">The value of the item, must be set.</param>
        public SessionDataItem(string name, DateTime value)
            : this(name, (object) value)
        {
        }

        /// <summary>
        ///   Constructs a new <see cref = "SessionDataItem" /> instance with a long value.
        /// </summary>
        /// <param name = "name">The name of the item, must be set.</param>
        /// <param name = "value">The value of the item, must be set.</param>
        public SessionDataItem(string name, long value)
            : this(name, (object) value)
        {
        }

        /// <summary>
        ///   Constructs a new <see cref = "SessionDataItem" /> instance with a double value.
        /// </summary>
        /// <param name = "name">The name of the item, must be set.</param>
        /// <param name = "value">The value of the item, must be set.</param>
        public SessionDataItem(string name, double value)
            : this(name, (object) value)
        {
        }

        /// <summary>
        ///   Constructs a new <see cref = "SessionDataItem" /> instance with a bool value.
        /// </summary>
        /// <param name = "name">The name of the item, must be set.</param>
        /// <param name = "value">The value of the item, must be set.</param>
        public SessionDataItem(string name, bool value)
            : this(name, (object)value)
        {
        }

        /// <summary>
        ///   Constructs a new <see cref = "SessionDataItem" /> instance with a byte[] value.
        /// </summary>
        /// <param name = "name">The name of the item, must be set.</param>
        /// <param name = "value">The value of the item, must be set.</param>
        public SessionDataItem(string name, byte[] value) : this(name, (object) value)
        {
            // Checked again here although the shared constructor also checks; an over-size array
            // is rejected before anything is stored.
            if (value.Length > MaxBinaryItemSize)
            {
                var detail = string.Format("Binary data item size is limited to 50MBytes ({0}).", MaxBinaryItemSize);
                throw new ArgumentException(detail);
            }
        }

        /// <summary>
        /// All public constructors go through here, so name and value are never null and the name
        /// never exceeds 150 characters.
        /// </summary>
        internal SessionDataItem(string name, object value)
        {
            if (string.IsNullOrEmpty(name))
            {
                // An empty name is also reported as ArgumentNullException, not ArgumentException.
                throw new ArgumentNullException("name", "Data item name cannot be null or empty");
            }

            if (value == null)
            {
                throw new ArgumentNullException("value", "Data item value cannot be null");
            }

            ValidationHelper.ValidateArgumentLength(name, "name", 150);

            // Catches byte arrays that reach this constructor directly as object rather than
            // through the byte[] overload.
            var bytes = value as byte[];
            if (bytes != null && bytes.Length > MaxBinaryItemSize)
            {
                var detail = string.Format("Binary data item size is limited to 50MBytes ({0}).", MaxBinaryItemSize);
                throw new ArgumentException(detail);
            }

            Name = name;
            Value = value;
            Reported = false;
        }

        /// <summary>
        /// Binary content is held elsewhere under the given guid, so the value starts as an empty
        /// array and still reports as ByteArray.
        /// </summary>
        internal SessionDataItem(string name, int sessionId, Guid binaryItemGuid)
            : this(name, new byte[] {})
        {
            SessionId = sessionId;
            BinaryDataGuid = binaryItemGuid;
        }

        /// <summary>
        ///   Returns the name of this item.
        /// </summary>
        public string Name { get; protected internal set; }

        /// <summary>
        ///   Returns the value of this item.
        /// </summary>
        public object Value { get; protected internal set; }

        /// <summary>
        ///   Returns the identifier of the binary data of this item.
        /// </summary>
        internal Guid? BinaryDataGuid { get; set; }
        
        /// <summary>
        ///   Returns the type of this item.
        /// </summary>
        internal SessionItemType ItemType
        {
            get
            {
                // Any value that is none of the listed types falls through to ByteArray, so the
                // order of checks matters only for the final fallback.
                if (Value is bool)
                {
                    return SessionItemType.Bool;
                }

                if (Value is long)
                {
                    return SessionItemType.Long;
                }

                if (Value is double)
                {
                    return SessionItemType.Double;
                }

                if (Value is string)
                {
                    return SessionItemType.String;
                }

                if (Value is DateTime)
                {
                    return SessionItemType.DateTime;
                }

                return SessionItemType.ByteArray;
            }
        }

        internal bool Reported { get; set; }

        /// <summary>
        /// Items match on name alone; the value is compared by IsMatchingValue.
        /// </summary>
        internal virtual bool IsMatching<T>(T item) where T : SessionDataItem
        {
            return Name == item.Name;
        }

        /// <summary>
        ///   Checks whether the Value and type of this data item match the given <paramref name="item" /> value.
        /// </summary>
        /// <typeparam name = "T">The type of the item.</typeparam>
        /// <param name = "item">The item to match.</param>
        /// <returns>Returns whether the value and types match.</returns>
        internal virtual bool IsMatchingValue<T>(T item) where T : SessionDataItem
        {
            // Items with the same value but different types, such as long 1 and double 1.0, never
            // match.
            if (ItemType != item.ItemType)
            {
                return false;
            }

            switch (ItemType)
            {
                case SessionItemType.String:
                    return (string) Value == (string) item.Value;
                case SessionItemType.Double:
                    // Exact double comparison, so NaN never matches itself and values differing
                    // only by rounding do not match.
                    return (double) Value == (double) item.Value;
                case SessionItemType.Long:
                    return (long) Value == (long) item.Value;
                case SessionItemType.DateTime:
                    return (DateTime) Value == (DateTime) item.Value;
                case SessionItemType.Bool:
                    return (bool) Value == (bool) item.Value;
                case SessionItemType.ByteArray:
                {
                    var valueBytes = (byte[]) Value;
                    var itemBytes = (byte[]) item.Value;
                    
                    // Byte arrays compare by content, not by reference.
                    return valueBytes.SequenceEqual(itemBytes);                    
                }
                default:
                    return false;
            }
        }

        /// <summary>
        ///   Returns the item as a string.  Shows the name, value and type.
        /// </summary>
        public override string ToString()
        {
            return string.Format("Name: {0}, Value: {1}, ValueType {2}", Name, Value, ItemType);
        }
    }
}
