/*
 * Session detail contract shared by recorders: read all details, set or delete one detail by name,
 * and read or replace the source the details come from.
 */
using System.Diagnostics.CodeAnalysis;
using System.Collections.Generic;
using ZenteRix.Plugins.Recorders.Common.SessionDetails;

namespace ZenteRix.Plugins.Recorders.Interfaces
{
    [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling", Justification = "Any further breakdown of the class will not be useful.")]
    interface IA9Recorder
    {
        IList<SessionDetail> GetSessionDetails();
        void SetSessionDetail(string sessionDetailName, string sessionDetailValue);
        void DeleteSessionDetail(string sessionDetailName);
        void UpdateSessionDetailsSource(SessionDetailsSource updatedSessionDetailsSource);
        SessionDetailsSource GetCurrentSessionDetailsSource();
    }
}
