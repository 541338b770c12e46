/*
 * Declares an internal class with no fields, properties or methods.
 */
namespace PRIDETIX.SqlRace.Common.Threading
{
    internal class KeyedTaskExecutor
    {
    }
}
