using SharpDX;
using SharpDX.Mathematics.Interop;
namespace ZenteRix.Graphics.Renderer.DirectX;

/// <summary>
/// One point of a wide line; width and colour are held per line by the list that draws it.
/// </summary>
internal struct WideLineVertex
{
    public static readonly int ByteSize = Utilities.SizeOf<WideLineVertex>();

    public RawVector2 Position;
}
