// Stand-in for ActiproSoftware.Windows.Themes.AssetResourceKeys (Actipro WPF themes): the keys of the theme's brushes; the default is in Themes/Generic.xaml and the theme manager replaces it with the current theme's.
using System.Windows;

namespace ActiproSoftware.Windows.Themes
{
    public static class AssetResourceKeys
    {
        /// <summary>
        /// The brush of a control's normal text.
        /// </summary>
        public static ComponentResourceKey ControlForegroundNormalBrushKey { get; } =
            new ComponentResourceKey(typeof(AssetResourceKeys), nameof(ControlForegroundNormalBrushKey));
    }
}
