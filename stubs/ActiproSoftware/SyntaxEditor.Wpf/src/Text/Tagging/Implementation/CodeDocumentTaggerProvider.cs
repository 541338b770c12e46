// Stand-in for Actipro's SyntaxEditor text framework: a provider that makes one tagger of the given type a document.
using System;

namespace ActiproSoftware.Text.Tagging.Implementation
{
    public class CodeDocumentTaggerProvider<TTagger> : ICodeDocumentTaggerProvider
    {
        private readonly Type taggerType;

        public CodeDocumentTaggerProvider(Type taggerType)
        {
            this.taggerType = taggerType;
        }

        public ITagger<T> GetTagger<T>(ICodeDocument document) where T : ITag
        {
            if (!typeof(ITagger<T>).IsAssignableFrom(taggerType))
                return null;
            return (ITagger<T>)document.Properties.GetOrCreateSingleton(taggerType, () => Activator.CreateInstance(taggerType, document));
        }
    }
}
