// Stand-in for Actipro's SyntaxEditor text framework: a regex lexer that splits text into tokens by the pattern groups of its lexical states.
using System.Collections.Generic;

namespace ActiproSoftware.Text.Lexing.Implementation
{
    public class DynamicLexer : ILexer
    {
        public DynamicLexer()
        {
            DefaultLexicalState = new DynamicLexicalState(0, "Default");
            LexicalStates.Add((DynamicLexicalState)DefaultLexicalState);
        }

        public LexicalStateBase DefaultLexicalState { get; }

        public DynamicLexicalStateCollection LexicalStates { get; } = new DynamicLexicalStateCollection();

        /// <summary>
        /// At each offset the end delimiter of the scope the lexer is in wins; otherwise the longest match among the
        /// start delimiters of the child states and the state's own pattern groups (the first registered on a tie).
        /// Text that no pattern matches becomes one-character tokens of the state's default token.
        /// </summary>
        public IList<IToken> Tokenize(string text)
        {
            var tokens = new List<IToken>();
            var outer = new Stack<(DynamicLexicalState State, DynamicLexicalScope Scope)>();
            var state = (DynamicLexicalState)DefaultLexicalState;
            DynamicLexicalScope scope = null;
            int offset = 0;
            text = text ?? string.Empty;
            while (offset < text.Length)
            {
                var end = scope?.EndLexicalPatternGroup;
                int length = end?.Match(text, offset) ?? 0;
                if (length > 0)
                {
                    tokens.Add(new Token(end.TokenId, end.Key, offset, length, state.Id, end.ClassificationType ?? state.DefaultClassificationType));
                    offset += length;
                    (state, scope) = outer.Pop();
                    continue;
                }

                DynamicLexicalPatternGroup bestGroup = null;
                DynamicLexicalState bestChild = null;
                DynamicLexicalScope bestScope = null;
                int best = 0;
                foreach (var child in state.ChildLexicalStates)
                {
                    foreach (var childScope in child.LexicalScopes)
                    {
                        length = childScope.StartLexicalPatternGroup?.Match(text, offset) ?? 0;
                        if (length > best)
                        {
                            best = length;
                            bestGroup = childScope.StartLexicalPatternGroup;
                            bestChild = child;
                            bestScope = childScope;
                        }
                    }
                }
                foreach (var group in state.LexicalPatternGroups)
                {
                    length = group.Match(text, offset);
                    if (length > best)
                    {
                        best = length;
                        bestGroup = group;
                        bestChild = null;
                        bestScope = null;
                    }
                }

                if (bestGroup == null)
                {
                    tokens.Add(new Token(state.DefaultTokenId, state.DefaultTokenKey, offset, 1, state.Id, state.DefaultClassificationType));
                    offset++;
                    continue;
                }

                var tokenState = bestChild ?? state;
                tokens.Add(new Token(bestGroup.TokenId, bestGroup.Key, offset, best, tokenState.Id, bestGroup.ClassificationType ?? tokenState.DefaultClassificationType));
                offset += best;
                if (bestChild != null)
                {
                    outer.Push((state, scope));
                    state = bestChild;
                    scope = bestScope;
                }
            }
            return tokens;
        }
    }
}
