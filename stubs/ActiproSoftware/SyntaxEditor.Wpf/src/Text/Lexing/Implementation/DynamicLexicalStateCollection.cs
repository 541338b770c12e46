// Stand-in for Actipro's SyntaxEditor text framework: a dynamic lexer's lexical states, found by key.
using System.Collections.ObjectModel;
using System.Linq;

namespace ActiproSoftware.Text.Lexing.Implementation
{
    public class DynamicLexicalStateCollection : Collection<DynamicLexicalState>
    {
        public DynamicLexicalState this[string key] => this.FirstOrDefault(s => s.Key == key);
    }
}
