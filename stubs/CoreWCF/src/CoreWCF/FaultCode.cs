// Stand-in for CoreWCF.FaultCode (CoreWCF.Primitives): a SOAP fault code, Sender or Receiver, with the operation's subcode.
namespace CoreWCF
{
    public class FaultCode
    {
        private const string SenderName = "Sender";
        private const string ReceiverName = "Receiver";

        public FaultCode(string name)
            : this(name, null)
        {
        }

        private FaultCode(string name, FaultCode subCode)
        {
            Name = name;
            SubCode = subCode;
        }

        public string Name { get; }

        public FaultCode SubCode { get; }

        public static FaultCode CreateReceiverFaultCode(FaultCode subCode)
        {
            return new FaultCode(ReceiverName, subCode);
        }

        public static FaultCode CreateSenderFaultCode(FaultCode subCode)
        {
            return new FaultCode(SenderName, subCode);
        }
    }
}
