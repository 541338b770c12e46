/*
 * Four distance units, implicitly numbered 0 to 3 in declared order.
 */
namespace ZenteRix.Plugins.CircuitDisplay.Models
{
    enum DistanceUnit
    {
        Feet,

        Kilometres,

        Meters,

        Miles
    }
}
