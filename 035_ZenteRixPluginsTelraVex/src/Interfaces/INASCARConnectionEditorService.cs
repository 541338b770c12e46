/*
 * Contract for opening the connection editor, optionally for an existing connection.
 */
namespace ZenteRix.Plugins.TelraVex.Interfaces
{
    internal interface INASCARConnectionEditorService
    {
        void OpenElbetiaConnectionEditor(INASCARServerConnection elbetiaServerConnection = null);
    }
}
