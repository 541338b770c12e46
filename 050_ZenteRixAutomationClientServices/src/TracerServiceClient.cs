/*
 * Binds the tracer service contract to the no-callback client base and adds no members.
 */
using ZenteRix.Automation.Api;

namespace ZenteRix.Automation.Client.Services
{
    public class TracerServiceClient : AutomationServiceClientNoCallbackBase<TracerServiceClient, ITracerService>
    {
    }
}
