/*
 * Holds one row definition as serialized bytes, together with the Id that SqliteRowDefinitionDal
 * assigns before writing it.
 */
using System.Xml.Serialization;

namespace PRIDETIX.SqlRace.Domain.Repositories.SlowRowData
{
    internal class RowDefinition
    {
        public RowDefinition(byte[] serializedRowDefinition)
        {
            SerializedRowDefinition = serializedRowDefinition;
        }

        public int Id { get; set; }

        public byte[] SerializedRowDefinition { get; set; }
    }
}
