// Stand-in for Actipro's SyntaxEditor text framework: a lexical state (id, key, the token given to text no pattern matches).
namespace ActiproSoftware.Text.Lexing.Implementation
{
    public abstract class LexicalStateBase
    {
        protected LexicalStateBase(int id, string key)
        {
            Id = id;
            Key = key;
        }

        public int Id { get; set; }

        public string Key { get; }

        public int DefaultTokenId { get; set; }

        public string DefaultTokenKey { get; set; }

        public IClassificationType DefaultClassificationType { get; set; }
    }
}
