/*
 * Single entry point that shuts the application down using the given shutdown data.
 */
using ZenteRix.Api.Signals;

namespace ZenteRix.Host.ViewModels;

public interface IApplicationShutDownDoer
{
    void ShutDown(SystemShutdownData data);
}
