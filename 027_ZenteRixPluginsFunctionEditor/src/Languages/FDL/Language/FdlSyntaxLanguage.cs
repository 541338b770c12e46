namespace ZenteRix.Plugins.FunctionEditor.Languages.FDL.Language {
    using System.Collections.Immutable;
    using System.CodeDom.Compiler;
    using ActiproSoftware.Text;
    using ActiproSoftware.Text.Implementation;
    using ActiproSoftware.Text.Lexing;
    using ActiproSoftware.Text.Parsing.LLParser;
    using ActiproSoftware.Text.Parsing.LLParser.Implementation;


    /// <summary>
    /// Represents the syntax language definition for a language.
    /// </summary>
    [GeneratedCode("LanguageDesigner", "17.1.651.0")]
    public class FdlSyntaxLanguage : SyntaxLanguage {

        /// <summary>
        /// Initializes a new instance of the <see cref="FdlSyntaxLanguage"/> class.
        /// </summary>
        public FdlSyntaxLanguage() : 
                base("Fdl") {
            
            
            // Create a classification type provider and register a default configuration
            var classificationTypeProvider = new FdlClassificationTypeProvider();
            classificationTypeProvider.RegisterAll();
            
            // Register the lexer for this language
            this.RegisterService<ILexer>(new FdlLexer(classificationTypeProvider));
            
            // Register the tagger for this language
            this.RegisterService(new FdlTokenTaggerProvider(classificationTypeProvider));
        }
    }
}
