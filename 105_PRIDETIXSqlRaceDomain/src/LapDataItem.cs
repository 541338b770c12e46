namespace PRIDETIX.SqlRace.Domain
{
    using System;

    using SELNEVO.Core;

    /// <summary>
    /// Session data item valid for single lap.
    /// </summary>
    public class LapDataItem : SessionDataItem
    {
        /// <summary>
        /// Number of the lap to which data item applies.
        /// </summary>
        private readonly short lapNumber;

        /// <summary>Sets data item value as string.</summary>
        /// <param name="lapNumber">Number of the lap to which data item applies. </param>
        /// <param name="name">Constant name. </param>
        /// <param name="value">Constant value. </param>
        public LapDataItem(short lapNumber, string name, string value) : this(lapNumber, name, (object)value)
        {
        }

        /// <summary>Sets data item value as DateTime.</summary>
        /// <param name="lapNumber">Number of the lap to which data item applies. </param>
        /// <param name="name">Constant name. </param>
        /// <param name="value">Constant value. </param>
        public LapDataItem(short lapNumber, string name, DateTime value) : this(lapNumber, name, (object)value)
        {
        }

        /// <summary>Sets data item value as long.</summary>
        /// <param name="lapNumber">Number of the lap to which data item applies. </param>
        /// <param name="name">Constant name. </param>
        /// <param name="value">Constant value. </param>
        public LapDataItem(short lapNumber, string name, long value) : this(lapNumber, name, (object)value)
        {
        }

        /// <summary>Sets data item value as double.</summary>
        /// <param name="lapNumber">Number of the lap to which data item applies. </param>
        /// <param name="name">Constant name. </param>
        /// <param name="value">Constant value. </param>
        public LapDataItem(short lapNumber, string name, double value) : this(lapNumber, name, (object)value)
        {
        }

        /// <summary>Sets data item value as bool.</summary>
        /// <param name="lapNumber">Number of the lap to which data item applies. </param>
        /// <param name="name">Constant name. </param>
        /// <param name="value">Constant value. </param>
        public LapDataItem(short lapNumber, string name, bool value) : this(lapNumber, name, (object)value)
        {
        }

        /// <summary>Sets data item value as byte[] array.</summary>
        /// <param name="lapNumber">Number of the lap to which data item applies. </param>
        /// <param name="name">Constant name. </param>
        /// <param name="value">Constant value. </param>
        public LapDataItem(short lapNumber, string name, byte[] value) : this(lapNumber, name, (object)value)
        {
        }

        /// <summary>Sets data item value as binary.</summary>
        /// <param name="lapNumber">Number of the lap to which data item applies. </param>
        /// <param name="name">Constant name. </param>
        /// <param name="value">Constant value. </param>
        internal LapDataItem(short lapNumber, string name, object value) : base(name, value)
        {
            // The public overloads all route through here after boxing their value.
            this.lapNumber = lapNumber;

            // This check runs only after the base constructor has already accepted the name and
            // value.
            if (lapNumber < 0) throw new ArgumentException("Negative lap number is not allowed.");
        }

        /// <summary>Sets data item value as binary.</summary>
        /// <param name="lapNumber">Number of the lap to which data item applies. </param>
        /// <param name="name">Constant name. </param>
        /// <param name="sessionId">Session id. </param>
        /// <param name="binaryDataGuid">The GUID of the binary data item.</param>
        internal LapDataItem(short lapNumber, string name, int sessionId, Guid binaryDataGuid) : base(name, new byte[0])
        {
            // A binary item starts with an empty byte array. Its content is identified by the
            // session id and BinaryDataGuid instead.
            this.lapNumber = lapNumber;
            SessionId = sessionId;
            BinaryDataGuid = binaryDataGuid;

            // Validated after the fields are set, as in the other constructor.
            if (lapNumber < 0) throw new ArgumentException("Negative lap number is not allowed.");
        }

        /// <summary>Identifies the specific lap to which the data item applies.</summary>
        public short LapNumber => lapNumber;

        /// <summary>Returns true if derived item refer to the same additional selector.
        /// All derived items must implement this method.</summary>
        /// <param name="item">Object to be compared with.</param>
        /// <returns></returns>
        internal override bool IsMatching<T>(T item)
        {
            // Items of any other type never match.
            if (!(item is LapDataItem lapDataItem))
            {
                return false;
            }
            // The value is not compared, so a second item with the same name on the same lap
            // matches the first.
            return Name == (item.Name) && LapNumber == lapDataItem.LapNumber;
        }
    }
}
