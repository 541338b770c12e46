/*
 * A processor that exposes its current value as a double.
 */
namespace PRIDETIX.SqlRace.Domain.Functions
{
    public interface IProcessor
    {
        double CurrentValue { get; }
    }
}
