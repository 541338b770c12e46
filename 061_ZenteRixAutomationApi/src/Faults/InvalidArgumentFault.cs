/*
 * Fault detail naming a rejected argument and the reason. It has no parameterless constructor, so
 * it must be passed to FaultFactory's overloads taking a fault.
 */
using System.Runtime.Serialization;

namespace ZenteRix.Automation.Api.Faults
{
    [DataContract]
    public sealed class InvalidArgumentFault
    {
        public InvalidArgumentFault(string argumentName, string message)
        {
            ArgumentName = argumentName;
            Message = message;
        }

        [DataMember]
        public string ArgumentName { get; set; }

        [DataMember]
        public string Message { get; set; }
    }
}
