namespace ZenteRix.Plugins.FunctionEditor.Languages.FDL.Language {
    using System;
    using System.CodeDom.Compiler;
    using ActiproSoftware.Text;
    using ActiproSoftware.Text.Tagging.Implementation;


    /// <summary>
    /// Generates <see cref="ActiproSoftware.Text.Tagging.ITokenTag">ITokenTags</see> for <see cref="ICodeDocument"/> syntax changes.
    /// </summary>
    [GeneratedCode("LanguageDesigner", "17.1.651.0")]
    public class FdlTokenTagger : TokenTagger {
        private IFdlClassificationTypeProvider classificationTypeProviderValue;

        /// <summary>
        /// Initializes a new instance of the <see cref="FdlTokenTagger"/> class.
        /// </summary>
        /// <param name="document">The <see cref="ActiproSoftware.Text.ICodeDocument">ICodeDocument</see> for which to generate tags.</param>
        /// <param name="classificationTypeProvider">An instance of an <see cref="IFdlClassificationTypeProvider"/> implementation.</param>
        /// <exception cref="ArgumentNullException">The <paramref name="classificationTypeProvider"/> parameter is <see langword="null"/>.</exception>
        public FdlTokenTagger(ICodeDocument document, IFdlClassificationTypeProvider classificationTypeProvider) : 
                base(document) {
            if (classificationTypeProvider == null) {
                throw new ArgumentNullException("classificationTypeProvider");
            }
            this.classificationTypeProviderValue = classificationTypeProvider;
        }
        
        /// <summary>
        /// Gets a <see cref="IFdlClassificationTypeProvider">IFdlClassificationTypeProvider</see> that is used to determine token classifications.
        /// </summary>
        /// <value>A <see cref="IFdlClassificationTypeProvider">IFdlClassificationTypeProvider</see> that is used to determine token classifications.</value>
        public IFdlClassificationTypeProvider ClassificationTypeProvider {
            get { return classificationTypeProviderValue; }
        }
    }
}
