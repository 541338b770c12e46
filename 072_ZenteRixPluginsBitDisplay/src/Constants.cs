/*
 * Defines the plugin's shared property-name keys and a brush palette made of the system brushes
 * plus black and transparent, ordered by hue.
 */
using ZenteRix.Api.Presentation;
using ZenteRix.Api.Presentation.Displays;
using System.Linq;
using System.Windows.Media;

namespace ZenteRix.Plugins.BitDisplay
{
    internal static class Constants
    {
        public const string ActivePropertyName = "Active";
        public const string BitTemplate = "BitTemplate";
        public const string BitOptionsProperty = "BitOptions";
        public const string UseBitConfigFile = "UseBitConfigFile";

        private static readonly SolidColorBrush[] BitDisplayCustomBrushes = { Colors.Black.ToSolidColorBrush(true), Colors.Transparent.ToSolidColorBrush(true) };

        /// <summary>
        /// OrderBy is stable, so brushes with equal hue keep their joined order, with system
        /// brushes before black and transparent.
        /// </summary>
        public static readonly SolidColorBrush[] BitDisplaySolidBrushes = ColorExtensions.AtlasSystemBrushes.Concat(BitDisplayCustomBrushes)
             .OrderBy(b => b.Color.ToDrawingColor().GetHue()).ToArray();
    }
}
