using SharpDX;
using SharpDX.Mathematics.Interop;
namespace ZenteRix.Graphics.Renderer.DirectX;

/// <summary>
/// One symbol to draw: the centre it is drawn at and its packed colour. The symbol's shape comes
/// from the renderer's geometry for the list's symbol type.
/// </summary>
internal struct SymbolInstance
{
    public static readonly int ByteSize = Utilities.SizeOf<SymbolInstance>();

    public RawVector2 Position;
    public uint Color;
}
