using System.Windows.Media;

namespace ZenteRix.Plugins.WaveformDisplay.Models
{
    internal static class ExtensionMethods
    {
        /// <summary>
        /// Converts Color to an Int of form 0x00BBGGRR
        /// </summary>
        internal static int ConvertColourToInt(this Color mediaColor)
        {
            return System.Drawing.ColorTranslator.ToWin32(System.Drawing.Color.FromArgb(mediaColor.A, mediaColor.R, mediaColor.G, mediaColor.B));
        }
    }
}
