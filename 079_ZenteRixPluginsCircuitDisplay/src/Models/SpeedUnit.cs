/*
 * Two speed units, with Kph as 0 and Mph as 1 implicitly.
 */
namespace ZenteRix.Plugins.CircuitDisplay.Models
{
    enum SpeedUnit
    {
        Kph,

        Mph
    }
}
