// Stand-in for Actipro's SyntaxEditor text framework: a document of code in a language.
using ActiproSoftware.Text.Utility;

namespace ActiproSoftware.Text
{
    public interface ICodeDocument : ITextDocument
    {
        ISyntaxLanguage Language { get; set; }

        PropertyDictionary Properties { get; }

        int TabSize { get; set; }

        bool AutoConvertTabsToSpaces { get; set; }

        ITextChange CreateTextChange(string type, TextChangeOptions options);
    }
}
