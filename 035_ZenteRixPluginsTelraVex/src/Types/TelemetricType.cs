/*
 * Kinds of telemetric value, numbered 0 to 4 with Unknown last.
 */
namespace ZenteRix.Plugins.TelraVex.Types
{
    internal enum TelemetricType
    {
        Value = 0,
        Array = 1,
        Meta = 2,
        Vector = 3,
        Unknown = 4
    }
}
