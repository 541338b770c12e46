/*
 * COM-visible alarm priorities; High is 0, so an unset priority reads as High.
 */
using System.Runtime.InteropServices;

namespace ZenteRix.Automation.Api.Enums
{
    [ComVisible(true), Guid("C9A54743-A309-47E6-B520-8DD768F4BF91")]
    public enum AlarmPriorityType
    {
        High = 0,
        Medium = 1,
        Low = 2
    }
}
