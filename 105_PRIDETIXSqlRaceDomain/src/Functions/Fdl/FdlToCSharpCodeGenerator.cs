/*
 * Converts FDL source text into C# by parsing it with an Irony parser built on
 * FunctionFdlSharpGrammar, then walking the parse tree with a visitor from the injected factory.
 * The walk fills the visitor, and its Result is returned. A parse with errors throws instead.
 */
using Irony.Parsing;
using System.Text;

namespace PRIDETIX.SqlRace.Domain.Functions.Fdl;
internal class FdlToCSharpCodeGenerator : IFdlToCSharpConverter
{
    private readonly IParseTreeWalker<IFdlParseTreeNodeVisitor> parseTreeWalker;
    private readonly IFdlToCSharpParseTreeNodeVisitorFactory visitorFactory;

    public FdlToCSharpCodeGenerator(
        IParseTreeWalker<IFdlParseTreeNodeVisitor> parseTreeWalker,
        IFdlToCSharpParseTreeNodeVisitorFactory visitorFactory)
    {
        this.parseTreeWalker = parseTreeWalker;
        this.visitorFactory = visitorFactory;
    }

    public FdlFunctionCodeGenerationResult GenerateCSharpCodeFrom(string fdlCode)
    {
        var grammar = new FunctionFdlSharpGrammar();
        var parser = new Parser(grammar);
        var parseTree = parser.Parse(fdlCode);

        // Every parser message is joined into one exception text, one message per line, each
        // written as the message followed by its location.
        if (parseTree.HasErrors())
        {
            var builder = new StringBuilder();
            foreach (var message in parseTree.ParserMessages)
            {
                if (builder.Length > 0)
                {
                    builder.AppendLine();
                }

                builder.Append(message.Message);
                builder.Append(' ');
                builder.Append(message.Location);
            }

            throw new ParseTreeTraversalException(builder.ToString());
        }

        // The visitor is created only once the tree has no errors. Its Result is read after Walk
        // returns.
        var visitor = visitorFactory.Create();
        parseTreeWalker.Walk(parseTree, visitor);

        return visitor.Result;
    }
}
