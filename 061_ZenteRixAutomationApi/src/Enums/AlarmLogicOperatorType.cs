/*
 * COM-visible alarm logic operators with fixed values; zero is None, and each Not form directly
 * follows its base.
 */
using System.Runtime.InteropServices;

namespace ZenteRix.Automation.Api.Enums
{
    [ComVisible(true), Guid("2CF869C2-0188-4B8A-AAE7-90BFE5B81309")]
    public enum AlarmLogicOperatorType
    {
        None = 0,
        And = 1,
        AndNot = 2,
        Or = 3,
        OrNot = 4,
        Xor = 5,
        XorNot = 6
    }
}
