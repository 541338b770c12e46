using System.Data;

namespace PRIDETIX.SqlRace.Domain.Repositories.Parameters
{
    /// <summary>
    /// Adds the ordinals of the bit shift and byte order columns to the V2 parameter ordinals.
    /// </summary>
    internal class ParameterOrdinalsV3 : ParameterOrdinalsV2
    {
        private readonly int bitShift;
        private readonly int byteOrder;

        public ParameterOrdinalsV3(IDataRecord reader) : base(reader)
        {
            bitShift = reader.GetOrdinal("BitShift");
            byteOrder = reader.GetOrdinal("ByteOrder");
        }

        public int BitShift
        {
            get { return bitShift; }
        }

        public int ByteOrder
        {
            get { return byteOrder; }
        }
    }
}
