/*
 * Builds an FDL context for a text snapshot offset, with argument information included optionally.
 */
using ActiproSoftware.Text;
using ZenteRix.Plugins.FunctionEditor.Languages.FDL;

namespace ZenteRix.Plugins.FunctionEditor.Interfaces
{
    internal interface IFdlContextFactory
    {
        FdlContext CreateContext(TextSnapshotOffset snapshotOffset,
                                 bool includeArgumentInfo);
    }
}
