/*
 * Declares a delegate that maps one integer to another integer.
 */
namespace PRIDETIX.SqlRace.Domain.Infrastructure.Interfaces
{
    internal delegate int IterationStepper(int x);
}
