using PRIDETIX.SqlRace.Enumerators;

namespace PRIDETIX.SqlRace.Domain.LoggingConfigProcessing
{
    /// <summary>
    /// A controller id with a row address on it and the type of the data logged there; Id -1
    /// means no controller.
    /// </summary>
    internal sealed class ControllerAddress
    {
        public ControllerAddress(int id, uint rowAddress, DataType dataType)
        {
            Id = id;
            RowAddress = rowAddress;
            DataType = dataType;
        }

        public int Id { get; }

        public uint RowAddress { get; }

        public DataType DataType { get; }
    }
}
