namespace ZenteRix.Plugins.FunctionEditor.Languages.FDL.Language {
    using System;
    using System.CodeDom.Compiler;
    using ActiproSoftware.Text;
    using ActiproSoftware.Text.Tagging;
    using ActiproSoftware.Text.Tagging.Implementation;
    using ActiproSoftware.Text.Utility;


    /// <summary>
    /// Provides an <see cref="ITagger{T}"/> for <see cref="ITokenTag">ITokenTags</see> on an <see cref="ICodeDocument"/>.
    /// </summary>
    [GeneratedCode("LanguageDesigner", "17.1.651.0")]
    public class FdlTokenTaggerProvider : TaggerProviderBase<FdlTokenTagger>, ICodeDocumentTaggerProvider {
        private IFdlClassificationTypeProvider classificationTypeProviderValue;

        /// <summary>
        /// Initializes a new instance of the <see cref="FdlTokenTaggerProvider"/> class.
        /// </summary>
        /// <param name="classificationTypeProvider">An instance of an <see cref="IFdlClassificationTypeProvider"/> implementation.</param>
        /// <exception cref="ArgumentNullException">The <paramref name="classificationTypeProvider"/> parameter is <see langword="null"/>.</exception>
        public FdlTokenTaggerProvider(IFdlClassificationTypeProvider classificationTypeProvider) {
            if (classificationTypeProvider == null) {
                throw new ArgumentNullException("classificationTypeProvider");
            }
            this.classificationTypeProviderValue = classificationTypeProvider;
        }
        
        /// <summary> 
        /// Gets the tagger associated with the specified document.
        /// </summary>
        /// <typeparam name="T">The type of tags to return.</typeparam>
        /// <param name="document">The document with which the tags are associated.</param>
        /// <returns>The tagger associated with the specified document.</returns>
        public ITagger<T> GetTagger<T>(ICodeDocument document) where T : ITag {
            // Create a TokenTagger and return it when T is an ITokenTag
            if (typeof(ITagger<T>).IsAssignableFrom(typeof(FdlTokenTagger))) {
                var factory = new TaggerFactory(this, document);
                // Tag results are cached to the document-level, which allows re-use instead of re-computation
                return (ITagger<T>)document.Properties.GetOrCreateSingleton(typeof(ITagger<ITokenTag>), factory.CreateTagger);
            }
            return null;
        }

        /// <summary>
        /// A class that assists with thread-safe initialization of a tagger.
        /// </summary>
        public class TaggerFactory {
            private ICodeDocument documentValue;
            private FdlTokenTaggerProvider providerValue;

            internal TaggerFactory(FdlTokenTaggerProvider provider, ICodeDocument document) {
                this.providerValue = provider;
                this.documentValue = document;
            }

            /// <summary>
            /// Called by the property dictionary when creation needs to take place.
            /// </summary>
            /// <returns>The created tagger.</returns>
            public FdlTokenTagger CreateTagger() {
                return new FdlTokenTagger(this.documentValue, this.providerValue.classificationTypeProviderValue);
            }
        }
    }
}
