/*
 * Declares a COM-visible contract that lists the available service connections as an array.
 */
using System.Runtime.InteropServices;
using ZenteRix.Automation.Api.Models;

namespace ZenteRix.Automation.Client.Services.Interface
{
    [ComVisible(true)]
    [Guid("3154F2D5-2848-4FDD-8E8D-4349AD393B0A")]
    public interface IDataSourceServiceClient
    {
        ServiceConnection[] GetServiceConnections();
    }
}
