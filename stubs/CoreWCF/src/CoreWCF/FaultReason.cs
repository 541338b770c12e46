// Stand-in for CoreWCF.FaultReason (CoreWCF.Primitives): the readable text of a fault.
namespace CoreWCF
{
    public class FaultReason
    {
        private readonly string text;

        public FaultReason(string text)
        {
            this.text = text;
        }

        public override string ToString()
        {
            return text;
        }
    }
}
