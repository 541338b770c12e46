/*
 * Lists the kinds of primitive: point, line, triangle and quad.
 */
namespace ZenteRix.Graphics.Renderer.DirectX
{
    internal enum PrimitiveType
    {
        Point,
        Line,
        Triangle,
        Quad
    }
}
