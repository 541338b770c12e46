/*
 * COM-visible link between a recorder, given by its ObjectId, and the SessionId it feeds.
 */
using System.Runtime.InteropServices;

namespace ZenteRix.Automation.Api.Models.Interfaces
{
    [ComVisible( true )]
    [Guid( "61565A01-7138-4423-83CF-5FE058887A8A" )]
    public interface ITelemetryMapping
    {
        ObjectId RecorderId
        {
            get;
            set;
        }

        SessionId SessionId
        {
            get;
            set;
        }
    }
}
