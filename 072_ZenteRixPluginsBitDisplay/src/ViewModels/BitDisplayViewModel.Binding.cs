using System.Windows.Data;

namespace ZenteRix.Plugins.BitDisplay.ViewModels
{
    /// <summary>
    /// The parts of the bit display view model that its other file uses but does not hold: the
    /// names under which the host finds it, and the view over its parameter sets.
    /// </summary>
    internal sealed partial class BitDisplayViewModel
    {
        /// <summary>
        /// The plug-in name that the display, its menu, toolbar and properties are registered under.
        /// </summary>
        public override string Key => "BitDisplay";

        /// <summary>
        /// Sets ParametersView to the view of the parameter sets in the order the collection holds
        /// them; Refresh re-reads that order after the sets are rebuilt.
        /// </summary>
        private void BindToParameters()
        {
            ParametersView = CollectionViewSource.GetDefaultView(parameterSets);
        }
    }
}
