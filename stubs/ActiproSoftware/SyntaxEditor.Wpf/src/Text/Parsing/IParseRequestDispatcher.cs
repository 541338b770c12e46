// Stand-in for Actipro's SyntaxEditor parsing framework: runs the parse requests of documents whose language has a parser (no language here registers one).
namespace ActiproSoftware.Text.Parsing
{
    public interface IParseRequestDispatcher
    {
    }
}
