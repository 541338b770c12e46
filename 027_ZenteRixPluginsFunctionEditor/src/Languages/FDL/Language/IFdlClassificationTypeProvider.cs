using System.CodeDom.Compiler;
using ActiproSoftware.Text;

namespace ZenteRix.Plugins.FunctionEditor.Languages.FDL.Language
{
    [GeneratedCode("LanguageDesigner", "17.1.651.0")]
    public interface IFdlClassificationTypeProvider
    {
        IClassificationType AtlasConstant { get; }
        IClassificationType AtlasVariable { get; }
        IClassificationType Comment { get; }
        IClassificationType Delimiter { get; }
        IClassificationType Identifier { get; }
        IClassificationType Keyword { get; }
        IClassificationType Number { get; }
        IClassificationType Operator { get; }
        IClassificationType String { get; }
    }
}
