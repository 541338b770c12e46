/*
 * Fieldless fault detail declared by every diagnostics action that starts, stops or snapshots.
 */
using System.Runtime.Serialization;

namespace ZenteRix.Automation.Api.Faults
{
    [DataContract]
    public sealed class ProfilingFault
    {
    }
}
