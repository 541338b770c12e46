using System.Runtime.InteropServices;

namespace ZenteRix.Automation.Api.Enums
{
    /// <summary>
    /// Represents the majority of the states that a session may exist in.
    ///
    /// Not all of these states may be available to users of the API.  The
    /// properties that take the SessionState type indicate in their reference
    /// documentation which ones will be returned by the property.
    /// </summary>
    [ComVisible( true )]
    [Guid( "9E52BA82-AE1C-4B82-BD32-482DF57B5F42" )]
    public enum SessionState
    {
        /// <summary>Session is live.</summary>
        Live            = 0,
        /// <summary>Session is live but not stored on the server yet.</summary>
        LiveNotInServer = 1,
        /// <summary>Session is from a saved source.</summary>
        Historical      = 2,
        /// <summary>Session is newly created, and not yet persisted.</summary>
        Created         = 3,
        /// <summary>Session is in the process of being exported.</summary>
        Exporting       = 4,
        /// <summary>Session is indexed.</summary>
        Indexed         = 5,
        /// <summary>Session is in the process of being indexed.</summary>
        Indexing        = 6,
        /// <summary>Session is in "failed" state.</summary>
        Failed          = 7
    }
}
