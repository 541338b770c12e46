/*
 * A vertex for coloured primitives holds a 2D position and a colour packed into a uint. Its byte
 * size is measured once.
 */
using ZenteRix.Api.Core;
using SharpDX;
using SharpDX.Mathematics.Interop;
namespace ZenteRix.Graphics.Renderer.DirectX;

internal struct ColouredVertex
{
    public static readonly int ByteSize = Utilities.SizeOf<ColouredVertex>();

    public RawVector2 Position;
    public uint Color;
}
