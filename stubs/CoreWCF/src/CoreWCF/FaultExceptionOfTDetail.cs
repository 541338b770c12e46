// Stand-in for CoreWCF.FaultException<TDetail> (CoreWCF.Primitives): a fault carrying a typed detail (the contract's FaultContract type).
namespace CoreWCF
{
    public class FaultException<TDetail> : FaultException
    {
        public FaultException(TDetail detail, FaultReason reason, FaultCode code)
            : base(reason, code)
        {
            Detail = detail;
        }

        public TDetail Detail { get; }
    }
}
