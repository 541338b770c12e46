// Stand-in for Actipro's SyntaxEditor text framework: the tagger that gives a document's tokens their classification tags.
namespace ActiproSoftware.Text.Tagging.Implementation
{
    public class TokenTagger : ITagger<ITokenTag>
    {
        public TokenTagger(ICodeDocument document)
        {
            Document = document;
        }

        public ICodeDocument Document { get; }
    }
}
