/*
 * Extension methods that dim a WPF Color or an AtlasColor by blending it with black, channel by
 * channel, through GraphicsConversions.Lerp.
 */
using System.Windows.Media;
using ZenteRix.Api.Core;
using ZenteRix.Plugins.Scatterplot.Graphics;

namespace ZenteRix.Plugins.Scatterplot.Extensions;

internal static class ColorExtensions
{
    /// <summary>
    /// Black is the start and the colour the end of the blend, so dimmedColorIntensity weights the
    /// original colour, not the darkening. Alpha is blended too, and WPF Colors.Black is fully
    /// opaque.
    /// </summary>
    public static Color GetDimmedColor(this Color color, float dimmedColorIntensity = 0.25f)
    {
        var black = Colors.Black;
        return Lerp(black, color, dimmedColorIntensity);
    }

    public static AtlasColor GetDimmedColor(this AtlasColor color, float dimmedColorIntensity = 0.25f)
    {
        var black = AtlasColors.Black;
        return Lerp(black, color, dimmedColorIntensity);
    }

    /// <summary>
    /// Each of A, R, G and B is blended on its own and cast back to byte before the colour is
    /// rebuilt.
    /// </summary>
    public static Color Lerp(Color start, Color end, float amount)
    {
        var a = (byte)GraphicsConversions.Lerp(start.A, end.A, amount);
        var r = (byte)GraphicsConversions.Lerp(start.R, end.R, amount);
        var g = (byte)GraphicsConversions.Lerp(start.G, end.G, amount);
        var b = (byte)GraphicsConversions.Lerp(start.B, end.B, amount);

        return Color.FromArgb(a, r, g, b);
    }

    /// <summary>
    /// Mirrors the WPF overload channel for channel, but builds an AtlasColor.
    /// </summary>
    public static AtlasColor Lerp(AtlasColor start, AtlasColor end, float amount)
    {
        var a = (byte)GraphicsConversions.Lerp(start.A, end.A, amount);
        var r = (byte)GraphicsConversions.Lerp(start.R, end.R, amount);
        var g = (byte)GraphicsConversions.Lerp(start.G, end.G, amount);
        var b = (byte)GraphicsConversions.Lerp(start.B, end.B, amount);

        return new AtlasColor(a, r, g, b);
    }
}
