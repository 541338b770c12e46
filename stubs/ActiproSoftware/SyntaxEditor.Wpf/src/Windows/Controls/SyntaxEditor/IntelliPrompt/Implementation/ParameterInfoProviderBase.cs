// Stand-in for Actipro's SyntaxEditor IntelliPrompt: the base of a parameter-info provider, keyed by name.
namespace ActiproSoftware.Windows.Controls.SyntaxEditor.IntelliPrompt.Implementation
{
    public abstract class ParameterInfoProviderBase : IParameterInfoProvider
    {
        protected ParameterInfoProviderBase(string key)
        {
            Key = key;
        }

        public string Key { get; }

        public abstract bool RequestSession(IEditorView view);
    }
}
