using ZenteRix.Plugins.BitDisplay.Properties;

namespace ZenteRix.Plugins.BitDisplay.ViewModels
{
    /// <summary>
    /// The names under which the host finds the bit display: its display properties view and its key
    /// (the plug-in name that the display, its menu, toolbar and properties are registered under).
    /// </summary>
    internal sealed partial class BitDisplayViewModel
    {
        public override string DisplayPropertiesViewName => Resources.DisplayProperties;

        public override string Key => "BitDisplay";
    }
}
