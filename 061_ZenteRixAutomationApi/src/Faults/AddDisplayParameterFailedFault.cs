/*
 * Member-less data contract; as fault detail it carries no fields.
 */
using System.Runtime.Serialization;

namespace ZenteRix.Automation.Api.Faults
{
    [DataContract]
    public sealed class AddDisplayParameterFailedFault
    {
    }
}
