/*
 * Flag states with fixed numbers; 5 and 7 are unassigned and 99 marks Unknown.
 */
namespace ZenteRix.Plugins.TelraVex.Types
{
    internal enum FlagType
    {
        None = 0,
        Green = 1,
        Yellow = 2,
        Red = 3,
        Checker = 4,
        Stop = 6,
        Warmup = 8,
        Unknown = 99
    }
}
