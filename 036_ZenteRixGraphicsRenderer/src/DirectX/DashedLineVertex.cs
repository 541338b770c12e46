using SharpDX;
using SharpDX.Mathematics.Interop;
namespace ZenteRix.Graphics.Renderer.DirectX;

/// <summary>
/// One end of a dashed line: position, packed colour and the distance along the line in pixels
/// (0 at the start), from which the pixel shader picks the on and off runs of the pattern.
/// </summary>
internal struct DashedLineVertex
{
    public static readonly int ByteSize = Utilities.SizeOf<DashedLineVertex>();

    public RawVector2 Position;
    public uint Color;
    public float Length;
}
