/*
 * Factory that returns a syntax language instance for FDL.
 */
using ActiproSoftware.Text;

namespace ZenteRix.Plugins.FunctionEditor.Interfaces
{
    internal interface ILanguageFactory
    {
        ISyntaxLanguage CreateFDL();
    }
}
