// Stand-in for Actipro's SyntaxEditor parsing framework: the application-wide parse request dispatcher.
namespace ActiproSoftware.Text.Parsing
{
    public static class AmbientParseRequestDispatcherProvider
    {
        public static IParseRequestDispatcher Dispatcher { get; set; }
    }
}
