// Stand-in for Actipro's SyntaxEditor text framework: a language service giving a document its tagger.
namespace ActiproSoftware.Text.Tagging
{
    public interface ICodeDocumentTaggerProvider
    {
        ITagger<T> GetTagger<T>(ICodeDocument document) where T : ITag;
    }
}
