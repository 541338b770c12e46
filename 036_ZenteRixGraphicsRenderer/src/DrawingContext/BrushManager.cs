/*
 * Keeps one frozen solid brush per colour in a concurrent dictionary and builds each brush on its
 * first request. Freezing makes a WPF brush immutable so it can be shared.
 */
using System.Collections.Concurrent;
using System.Windows.Media;
using ZenteRix.Api.Core;
namespace ZenteRix.Graphics.Renderer.DrawingContext;

internal static class BrushManager
{
    private static readonly ConcurrentDictionary<AtlasColor, Brush> Brushes = new ConcurrentDictionary<AtlasColor, Brush>();

    /// <summary>
    /// This depends on Brushes being declared above it, since static field initialisers run in
    /// order.
    /// </summary>
    public static readonly Brush DefaultBrush = GetBrush(AtlasColor.Default);

    public static Brush GetBrush(AtlasColor colour)
    {
        if (!Brushes.TryGetValue(colour, out Brush? brush))
        {
            brush = new SolidColorBrush(colour.ToMediaColor());
            brush.Freeze();
            // If another thread stored a brush first, TryAdd fails and this call returns its own
            // equal brush.
            Brushes.TryAdd(colour, brush);
        }
        return brush;
    }
}
