using ZenteRix.Api.Plugins;

namespace ZenteRix.Plugins.FunctionEditor.Interfaces
{
    /// <summary>
    /// The function editor plug-in: shows the function editor window.
    /// </summary>
    internal interface IAtlasFunctionEditorPlugin : IAtlasToolPlugin
    {
    }
}
