/*
 * Fieldless fault detail that IDataSourceService.GetServiceConnections declares.
 */
using System.Runtime.Serialization;

namespace ZenteRix.Automation.Api.Faults
{
    [DataContract]
    public sealed class ConnectionServiceFault
    {
    }
}
