/*
 * Supplies tokens to the LL parser. It wraps the FDL lexer in a MergableLexerCoordinator over the
 * same text reader and passes on only significant tokens. Whitespace and every kind of comment
 * token are dropped, so the parser never sees them.
 */
namespace ZenteRix.Plugins.FunctionEditor.Languages.FDL
{
    using ActiproSoftware.Text;
    using ActiproSoftware.Text.Lexing.Implementation;
    using ActiproSoftware.Text.Parsing.LLParser.Implementation;
    using ActiproSoftware.Text.Lexing;
    using ZenteRix.Plugins.FunctionEditor.Languages.FDL.Language;

    internal sealed class FdlTokenReader : TokenReaderBase
    {
        #region Private Fields

        // Private
        private readonly MergableLexerCoordinator coordinator;
        private readonly FdlLexer lexer;

        #endregion

        #region Constructors/Destructors

        /// <summary>
        /// Initializes a new instance of the FdlTokenReader class.
        /// </summary>
        /// <param name="reader">The <see cref="ITextBufferReader"/> to read text from.</param>
        /// <param name="lexer">The lexer.</param>
        public FdlTokenReader(ITextBufferReader reader, FdlLexer lexer)
            : base(reader)
        {
            this.lexer = lexer;
            // The coordinator reads from the same buffer reader that the base class was given, so
            // token offsets match the parsed text.
            this.coordinator = MergableLexerCoordinator.Create(reader, lexer);
        }

        #endregion

        #region Methods

        // Overrides TokenReaderBase
        protected override IToken GetNextToken()
        {
            // The first token is fetched before the loop, so a non-trivia token at the current
            // position is returned right away.
            var token = this.coordinator.GetNextToken();
            
            // The loop fetches again for each whitespace or comment token and returns the first
            // token of any other kind. If the end is reached while skipping, the last token
            // fetched is returned unchanged, whatever its kind.
            while (!IsAtEnd)
            {
                switch (token.Id)
                {
                    // Skip white space and comments
                    case FdlTokenId.Whitespace:
                    case FdlTokenId.SingleLineCommentStartDelimiter:
                    case FdlTokenId.SingleLineCommentText:
                    case FdlTokenId.SingleLineCommentEndDelimiter:
                    case FdlTokenId.MultiLineCommentStartDelimiter:
                    case FdlTokenId.MultiLineCommentText:
                    case FdlTokenId.MultiLineCommentEndDelimiter:
                    case FdlTokenId.MultiLineCommentLineTerminator:
                        {
                            token = this.coordinator.GetNextToken();
                        }
                        break;
                    default:
                        return token;
                }
            }

            return token;
        }

        #endregion
    }
}
