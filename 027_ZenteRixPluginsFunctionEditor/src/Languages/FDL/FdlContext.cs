/*
 * Result of a caret scan: argument index, offset after the processor name, and that name.
 */
using ActiproSoftware.Text;

namespace ZenteRix.Plugins.FunctionEditor.Languages.FDL
{
    internal sealed class FdlContext
    {
        public int? ArgumentIndex { get; set; }
        public TextSnapshotOffset? OffSet { get; set; }
        public string ProcessorName { get; set; }
    }
}
