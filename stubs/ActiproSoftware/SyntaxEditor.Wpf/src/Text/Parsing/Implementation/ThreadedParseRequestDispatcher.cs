// Stand-in for Actipro's SyntaxEditor parsing framework: a dispatcher that would run parse requests on worker threads (no language here registers a parser).
namespace ActiproSoftware.Text.Parsing.Implementation
{
    public class ThreadedParseRequestDispatcher : IParseRequestDispatcher
    {
    }
}
