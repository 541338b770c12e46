/*
 * Declares an internal class EncrypionTables with no fields, methods or behavior.
 */
namespace PRIDETIX.SqlRace.Domain.Infrastructure.Licensing
{
    class EncrypionTables
    {
    }
}
