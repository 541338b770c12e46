/*
 * Explicit values 0 to 3 keep each kind's number fixed if reordered.
 */
namespace PRIDETIX.SqlRace.Enumerators;

public enum ProfileKind
{
    None = 0,
    Performance = 1,
    Memory = 2,
    Timeline = 3
}
