// Stand-in for Actipro's SyntaxEditor text framework: tags a document's parse errors as squiggles; the errors come from a parser, and no language here registers one.
namespace ActiproSoftware.Text.Tagging.Implementation
{
    public class ParseErrorTagger : ITagger<ISquiggleTag>
    {
        public ParseErrorTagger(ICodeDocument document)
        {
            Document = document;
        }

        public ICodeDocument Document { get; }
    }
}
