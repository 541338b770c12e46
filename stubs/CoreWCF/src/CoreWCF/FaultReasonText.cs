// Stand-in for CoreWCF.FaultReasonText (CoreWCF.Primitives): a fault reason's text in one language.
namespace CoreWCF
{
    public class FaultReasonText
    {
        public FaultReasonText(string text)
        {
            Text = text;
        }

        public string Text { get; }
    }
}
