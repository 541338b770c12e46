/*
 * Creates a fresh FDL-to-C# visitor on each call, all sharing the factory's processor register,
 * since a visitor accumulates code, identifiers and counters as it traverses a tree.
 */
namespace PRIDETIX.SqlRace.Domain.Functions.Fdl
{
    using System.Diagnostics.CodeAnalysis;

    [ExcludeFromCodeCoverage]
    internal class FdlToCSharpParseTreeNodeVisitorFactory : IFdlToCSharpParseTreeNodeVisitorFactory
    {
        private readonly IProcessorRegister processorRegister;

        public FdlToCSharpParseTreeNodeVisitorFactory(IProcessorRegister processorRegister)
        {
            this.processorRegister = processorRegister;
        }

        public IFdlParseTreeNodeVisitor Create()
        {
            return new FdlToCSharpParseTreeNodeVisitor(processorRegister);
        }
    }
}
