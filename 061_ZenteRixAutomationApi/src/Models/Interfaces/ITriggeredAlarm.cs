/*
 * Read-only record of one alarm firing: which alarm it was, its session and set, when it fired and
 * the value at that time.
 */
using System;
using System.Runtime.InteropServices;

namespace ZenteRix.Automation.Api.Models.Interfaces
{
    /// <summary>
    /// Carries a Guid but no ComVisible attribute, unlike most interfaces here.
    /// </summary>
    [Guid("8F5A7E43-8E85-4724-9496-F5FCF1D8E780")]
    public interface ITriggeredAlarm
    {
        ObjectId AlarmId
        {
            get;
        }

        ObjectId Id
        {
            get;
        }

        ObjectId CompositeSessionId
        {
            get;
        }

        ObjectId SetId
        {
            get;
        }

        /// <summary>
        /// Time is a string, while TimeNs below holds the time as a long.
        /// </summary>
        string Time
        {
           get;
        }

        long TimeNs
        {
            get;
        }

        double Value
        {
            get;
        }
    }
}
