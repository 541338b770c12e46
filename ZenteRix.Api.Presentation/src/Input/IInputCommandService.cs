using System.Windows.Input;

namespace ZenteRix.Api.Presentation.Input
{
    /// <summary>
    /// Maps keys to the keys of the command table.
    /// </summary>
    public interface IInputCommandService
    {
        /// <summary>
        /// The key the command table uses for the pressed key and modifiers; the modifiers may be changed too.
        /// </summary>
        Key TranslateKey(Key key, ref ModifierKeys modifiers);
    }
}
