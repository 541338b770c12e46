/*
 * The distance mapping declares its input under this alias, and Map looks up its samples by the
 * same alias.
 */
namespace ZenteRix.Plugins.DistanceModeMapping;

public static class ParameterAliases
{
    public const string Distance = "distance";
}
