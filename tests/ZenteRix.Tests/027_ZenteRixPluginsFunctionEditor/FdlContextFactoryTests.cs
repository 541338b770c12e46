using ActiproSoftware.Text;
using ActiproSoftware.Text.Implementation;
using ActiproSoftware.Text.Lexing;
using Xunit;
using ZenteRix.Plugins.FunctionEditor.Languages.FDL;
using ZenteRix.Plugins.FunctionEditor.Languages.FDL.Language;

namespace ZenteRix.Tests.P027
{
    /// <summary>
    /// The editor's parameter info rests on the FDL context: from the caret, back over the FDL lexer's tokens to the
    /// processor call that encloses it. A nested call is skipped whole, so only the outer call's commas count.
    /// </summary>
    public class FdlContextFactoryTests
    {
        [Fact]
        public void CaretInsideACallGivesTheProcessorAndTheArgumentIndexSkippingNestedCalls()
        {
            var language = new SyntaxLanguage("Fdl");
            language.RegisterService<ILexer>(new FdlLexer(new Classifications()));
            var document = new CodeDocument { Language = language };
            document.SetText("return max($vCar:Speed, min($a, 2), ");

            var context = new FdlContextFactory().CreateContext(new TextSnapshotOffset(document.CurrentSnapshot, document.CurrentSnapshot.Length), true);

            Assert.Equal("max", context.ProcessorName);
            Assert.Equal(2, context.ArgumentIndex);
            Assert.Equal("return max".Length, context.OffSet.Value.Offset);
        }

        /// <summary>
        /// Plain classification types (the program's provider registers WPF highlighting styles with them).
        /// </summary>
        private sealed class Classifications : IFdlClassificationTypeProvider
        {
            public IClassificationType AtlasConstant { get; } = new ClassificationType("AtlasConstant", "AtlasConstant");
            public IClassificationType AtlasVariable { get; } = new ClassificationType("AtlasVariable", "AtlasVariable");
            public IClassificationType Comment { get; } = new ClassificationType("Comment", "Comment");
            public IClassificationType Delimiter { get; } = new ClassificationType("Delimiter", "Delimiter");
            public IClassificationType Identifier { get; } = new ClassificationType("Identifier", "Identifier");
            public IClassificationType Keyword { get; } = new ClassificationType("Keyword", "Keyword");
            public IClassificationType Number { get; } = new ClassificationType("Number", "Number");
            public IClassificationType Operator { get; } = new ClassificationType("Operator", "Operator");
            public IClassificationType String { get; } = new ClassificationType("String", "String");
        }
    }
}
