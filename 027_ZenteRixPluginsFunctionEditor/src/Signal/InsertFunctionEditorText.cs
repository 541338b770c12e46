/*
 * Pairs a payload class holding the text to insert with a signal type that carries that payload to
 * its base.
 */
using ZenteRix.Api.Core.Signals;

namespace ZenteRix.Plugins.FunctionEditor.Signal
{
    internal sealed class InsertFunctionEditorTextData
    {
        public string Text;
    }

    internal sealed class InsertFunctionEditorText : SignalBase<InsertFunctionEditorTextData>
    {
        public InsertFunctionEditorText(InsertFunctionEditorTextData data)
            : base(data)
        {
        }
    }
}
