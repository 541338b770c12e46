using ZenteRix.Api.Data.Sessions;
using SELNEVO.Core;

namespace ZenteRix.Plugins.SessionBrowser.ViewModels
{
    /// <summary>
    /// Data holder for one associate of a session; SessionKey is what
    /// IndexedSessionSummaryCollection indexes associates by.
    /// </summary>
    public class ExtendedAssociateDetail : IExtendedAssociateDetail
    {
        /// <summary>
        /// The associated group for this session. Groups describe unique ways of associating multiple sessions together.
        /// </summary>
        public string AssociatedGroup { get; set; }
        /// <summary>
        /// The associated name is a unique presentation name for the session, unique across the whole system.
        /// </summary>
        public string AssociatedName { get; set; }
        public SessionKey SessionKey { get; set; }
        public int Version { get; set; }
    }
}
