// Stand-in for CoreWCF.FaultException (CoreWCF.Primitives): a fault a service operation raises for its caller.
using System;

namespace CoreWCF
{
    public class FaultException : Exception
    {
        public FaultException(FaultReason reason, FaultCode code)
            : base(reason.ToString())
        {
            Reason = reason;
            Code = code;
        }

        public FaultException(string reason)
            : this(new FaultReason(reason), null)
        {
        }

        public FaultReason Reason { get; }

        public FaultCode Code { get; }
    }
}
