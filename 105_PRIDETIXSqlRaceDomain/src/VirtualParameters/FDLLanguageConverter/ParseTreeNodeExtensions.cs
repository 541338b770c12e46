using Irony.Parsing;

namespace PRIDETIX.SqlRace.Domain.VirtualParameters.FDLLanguageConverter
{
    internal static class ParseTreeNodeExtensions
    {
        extension(ParseTreeNode node)
        {
            /// <summary>
            /// The node this one was reduced into by FdlSharpGrammar; null for the root.
            /// </summary>
            internal ParseTreeNode ParentNode => node.Tag as ParseTreeNode;
        }
    }
}
