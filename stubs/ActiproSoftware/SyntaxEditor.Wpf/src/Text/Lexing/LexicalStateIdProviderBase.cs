// Stand-in for Actipro's SyntaxEditor text framework: the base of a language's lexical-state-id table.
namespace ActiproSoftware.Text.Lexing
{
    public abstract class LexicalStateIdProviderBase
    {
        public abstract int MinId { get; }

        public abstract int MaxId { get; }

        public abstract bool ContainsId(int id);

        public abstract string GetDescription(int id);

        public abstract string GetKey(int id);
    }
}
