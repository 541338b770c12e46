/*
 * Enumerates cursor modes: none, gradient, cross-hair and value.
 */
namespace ZenteRix.Plugins.WaveformDisplay.Models.Cursors;

internal enum CursorMode
{
    None,

    Gradient,

    CrossHair,
    
    Value
}
