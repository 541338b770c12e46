/*
 * Run kinds whose Description texts match the member names; Unknown is 99, not the next number
 * after Race.
 */
namespace ZenteRix.Plugins.TelraVex.Types
{
    using System.ComponentModel;
    internal enum RunType
    {
        [Description("None")]
        None = 0,
        [Description("Practice")]
        Practice = 1,
        [Description("Qualifying")]
        Qualifying = 2,
        [Description("Race")]
        Race = 3,
        [Description("Unknown")]
        Unknown = 99
    }
}
