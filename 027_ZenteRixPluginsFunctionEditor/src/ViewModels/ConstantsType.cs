/*
 * Tells default constants apart from those that belong to a session.
 */
namespace ZenteRix.Plugins.FunctionEditor.ViewModels
{
    internal enum ConstantsType
    {
        Default,
        Session
    }
}
