// Stand-in for Actipro's SyntaxEditor text framework: a lexical state of a dynamic lexer (its pattern groups, scopes and child states).
using System.Collections.Generic;

namespace ActiproSoftware.Text.Lexing.Implementation
{
    public class DynamicLexicalState : LexicalStateBase
    {
        public DynamicLexicalState(int id, string key) : base(id, key)
        {
        }

        public List<DynamicLexicalState> ChildLexicalStates { get; } = new List<DynamicLexicalState>();

        public List<DynamicLexicalPatternGroup> LexicalPatternGroups { get; } = new List<DynamicLexicalPatternGroup>();

        public List<DynamicLexicalScope> LexicalScopes { get; } = new List<DynamicLexicalScope>();
    }
}
