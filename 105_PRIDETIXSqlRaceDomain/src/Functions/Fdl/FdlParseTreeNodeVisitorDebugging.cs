using System.Diagnostics;
using Irony.Parsing;

namespace PRIDETIX.SqlRace.Domain.Functions.Fdl
{
    /// <summary>
    /// Writes the FDL parse tree walk to the trace, one line per node entered or left, indented by
    /// depth.
    /// </summary>
    internal static class FdlParseTreeNodeVisitorDebugging
    {
        public static void OutputEnterNodeNotificationToTrace(ParseTreeNode node, string nodeName, int depth)
        {
            // Trace.WriteLine is compiled in only when TRACE is defined, and the text goes only to
            // the registered trace listeners.
            Trace.WriteLine($"{Indent(depth)}Enter {nodeName}: {Describe(node)}");
        }

        public static void OutputExitNodeNotificationToTrace(string nodeName, int depth)
        {
            Trace.WriteLine($"{Indent(depth)}Exit {nodeName}");
        }

        public static void OutputEnterUnhandledNodeNotificationToTrace(ParseTreeNode node, int depth)
        {
            Trace.WriteLine($"{Indent(depth)}Enter unhandled: {Describe(node)}");
        }

        public static void OutputExitUnhandledNodeNotificationToTrace(ParseTreeNode node, int depth)
        {
            Trace.WriteLine($"{Indent(depth)}Exit unhandled: {Describe(node)}");
        }

        private static string Indent(int depth)
        {
            // Two spaces for each level: depth 3 gives 6 spaces.
            return new string(' ', depth * 2);
        }

        private static string Describe(ParseTreeNode node)
        {
            // A node without a token shows only its term name; a token node adds its text in
            // quotes after the name.
            return node.Token == null ? node.Term.Name : $"{node.Term.Name} '{node.Token.Text}'";
        }
    }
}
