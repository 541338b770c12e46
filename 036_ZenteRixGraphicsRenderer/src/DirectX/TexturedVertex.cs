using SharpDX;
using SharpDX.Mathematics.Interop;
namespace ZenteRix.Graphics.Renderer.DirectX;

/// <summary>
/// One vertex of a textured primitive: a 2D screen position and the texture coordinates sampled
/// there. ByteSize is the stride used for buffer offsets.
/// </summary>
internal struct TexturedVertex
{
    public static readonly int ByteSize = Utilities.SizeOf<TexturedVertex>();

    public RawVector2 Position;
    public RawVector2 TextureCoordinates;
}
