/*
 * Two map kinds: Linear is 0 and the default, BiLinear is 1.
 */
namespace PRIDETIX.SqlRace.Enumerators;

public enum MapType
{
    Linear,
    BiLinear
}
