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

        /// <summary>
        /// The reason's text in the current language (the stand-in holds one text).
        /// </summary>
        public FaultReasonText GetMatchingTranslation()
        {
            return new FaultReasonText(text);
        }

        public override string ToString()
        {
            return text;
        }
    }
}
