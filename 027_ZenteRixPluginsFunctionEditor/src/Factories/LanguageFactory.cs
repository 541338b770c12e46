/*
 * Builds the FDL syntax language used by the editor. Each CreateFDL call makes a new
 * FdlSyntaxLanguage and registers a parse-error tagger provider and squiggle quick info on it. It
 * also registers the four injected services: completion, parameter info, indent and formatting.
 * Those four provider instances are shared by every language this factory creates.
 */
namespace ZenteRix.Plugins.FunctionEditor.Factories
{
    using ActiproSoftware.Text;
    using ActiproSoftware.Text.Tagging.Implementation;
    using ActiproSoftware.Windows.Controls.SyntaxEditor.IntelliPrompt.Implementation;
    using ZenteRix.Plugins.FunctionEditor.Interfaces;
    using ZenteRix.Plugins.FunctionEditor.Languages.FDL.Language;

    internal sealed class LanguageFactory : ILanguageFactory
    {
        #region Constructors

        public LanguageFactory(IFdlCompletionProvider fdlCompletionProvider, IFdlParameterInfoProvider fdlParameterInfoProvider, IFdlIndentProvider fdlIndentProvider, IFdlTextFormatter fdlTextFormatter)
        {
            this.fdlCompletionProvider = fdlCompletionProvider;
            this.fdlParameterInfoProvider = fdlParameterInfoProvider;
            this.fdlIndentProvider = fdlIndentProvider;
            this.fdlTextFormatter = fdlTextFormatter;
        }

        #endregion

        #region Public Methods

        public ISyntaxLanguage CreateFDL()
        {
            var language = new FdlSyntaxLanguage();
            // The tagger provider and the quick info provider are created fresh for each language,
            // unlike the injected providers.
            language.RegisterService(new CodeDocumentTaggerProvider<ParseErrorTagger>(typeof(ParseErrorTagger)));
            language.RegisterService(new SquiggleTagQuickInfoProvider());
            language.RegisterService(this.fdlCompletionProvider);
            language.RegisterService(this.fdlParameterInfoProvider);
            // The indent provider and text formatter use their own registration methods rather
            // than the general RegisterService calls above.
            language.RegisterIndentProvider(this.fdlIndentProvider);
            language.RegisterTextFormatter(this.fdlTextFormatter);
            return language;
        }

        #endregion

        #region Private Fields

        private readonly IFdlCompletionProvider fdlCompletionProvider;
        private readonly IFdlParameterInfoProvider fdlParameterInfoProvider;
        private readonly IFdlIndentProvider fdlIndentProvider;
        private readonly IFdlTextFormatter fdlTextFormatter;

        #endregion
    }
}
