/*
 * Works out which processor call encloses a text offset, and which argument the offset falls in,
 * by scanning tokens backwards from it. CreateContext always returns a new FdlContext, and
 * UpdateContext fills it only as far as the scan gets. ArgumentIndex can therefore be set while
 * ProcessorName and OffSet stay null, e.g. when '(' is not preceded by an Operator token or 50
 * tokens pass without reaching '('.
 */
using ActiproSoftware.Text;
using ActiproSoftware.Text.Lexing;
using ZenteRix.Plugins.FunctionEditor.Interfaces;
using ZenteRix.Plugins.FunctionEditor.Languages.FDL.Language;

namespace ZenteRix.Plugins.FunctionEditor.Languages.FDL
{
    internal sealed class FdlContextFactory : IFdlContextFactory
    {
        /// <summary>
        /// Tokens read backwards before giving up; a call whose '(' lies further back is not found.
        /// </summary>
        private const int LookBackMaxTokenDistance = 50;

        public FdlContext CreateContext(TextSnapshotOffset snapshotOffset, bool includeArgumentInfo)
        {
            var context = new FdlContext();

            UpdateContext(snapshotOffset, context);

            return context;
        }

        /// <summary>
        /// The tokens listed here end the backward scan as lying outside a call's argument list;
        /// every other token is passed over.
        /// </summary>
        private bool IsValidInProcessorInvokation(int tokenId)
        {
            switch (tokenId)
            {
                case FdlTokenId.Semicolon:
                case FdlTokenId.Assignment:
                case FdlTokenId.LeftCurlyBrace:
                case FdlTokenId.RightCurlyBrace:
                case FdlTokenId.LeftSquareBracket:
                case FdlTokenId.RightSquareBracket:
                case FdlTokenId.LogicalOperator:
                case FdlTokenId.BitwiseAnd:
                case FdlTokenId.BitwiseOr:
                case FdlTokenId.BooleanNot:
                    return false;
            }

            return true;
        }

        private void UpdateContext(TextSnapshotOffset snapshotOffset, FdlContext context)
        {
            ITextSnapshotReader reader = snapshotOffset.Snapshot.GetReader(snapshotOffset.Offset);
            if (reader == null) return;

            IToken token = reader.ReadToken();
            // When the token read at the offset is a logical, bitwise or '!' operator, no scan
            // happens and the context stays empty.
            if (token?.Id != FdlTokenId.LogicalOperator
                && token?.Id != FdlTokenId.BitwiseAnd
                && token?.Id != FdlTokenId.BitwiseOr
                && token?.Id != FdlTokenId.BooleanNot)
            {
                for (int i = 0; i < LookBackMaxTokenDistance; i++)
                {
                    token = reader.ReadTokenReverse();
                    if (token == null) break;

                    switch (token.Id)
                    {
                        case FdlTokenId.Comma:
                            // Each comma counts one argument: scanning back from the end of
                            // "Max(a, b" passes one comma and gives ArgumentIndex 1. With no
                            // comma, the '(' case sets 0.
                            context.ArgumentIndex = (context.ArgumentIndex ?? 0) + 1;
                            break;
                        case FdlTokenId.LeftParentheses:
                            context.ArgumentIndex = context.ArgumentIndex ?? 0;
                            token = reader.ReadTokenReverse();
                            if (token?.Id == FdlTokenId.Operator)
                            {
                                // The Operator token right before '(' is taken as the processor
                                // name, and OffSet is that token's end offset.
                                context.ProcessorName = reader.TokenText;
                                context.OffSet = new TextSnapshotOffset(reader.Snapshot, token.EndOffset);
                            }
                            return;
                        case FdlTokenId.RightParentheses:
                            // Skips back over a nested (...) so its commas are not counted;
                            // without a matching '(' the scan stops.
                            if (!reader.GoToPreviousMatchingTokenById(FdlTokenId.RightParentheses, FdlTokenId.LeftParentheses))
                            {
                                return;
                            }
                            break;
                        default:
                            if (!IsValidInProcessorInvokation(token.Id))
                            {
                                return;
                            }
                            break;
                    }
                }
            }
        }
    }
}
