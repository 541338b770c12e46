/*
 * Has an implicit parameterless constructor, so FaultFactory can create it itself.
 */
using System.Runtime.Serialization;

namespace ZenteRix.Automation.Api.Faults
{
    [DataContract]
    public sealed class NumericDisplayServiceFault
    {
    }
}
