/*
 * COM-visible alarm condition kinds; an unset value defaults to Parameter.
 */
using System.Runtime.InteropServices;

namespace ZenteRix.Automation.Api.Enums
{
    [ComVisible(true), Guid("87699EB8-E5F9-41C6-B14F-6F7238513AE5")]
    public enum AlarmConditionType
    {
        Parameter = 0,
        Event = 1
    }
}
