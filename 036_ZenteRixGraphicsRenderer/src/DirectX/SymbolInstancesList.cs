using System.Runtime.CompilerServices;
using ZenteRix.Graphics.Api;
using SharpDX.Direct3D11;
namespace ZenteRix.Graphics.Renderer.DirectX;

/// <summary>
/// A run of consecutive symbols of one type, one instance each, drawn with a single instanced
/// call from the recorded byte offset.
/// </summary>
internal sealed class SymbolInstancesList : RenderableListBase
{
    public SymbolInstancesList(SymbolType symbolType, SymbolRenderer renderer, int vertexBufferByteOffset) : base(vertexBufferByteOffset, 1)
    {
        this.SymbolType = symbolType;
        this.Renderer = renderer;
    }

    public SymbolRenderer Renderer { get; }
    public SymbolType SymbolType { get; }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public override void Draw(DeviceContext context, Buffer vertexBuffer)
    {
        this.Renderer.Draw(context, this.SymbolType, vertexBuffer, base.VertexBufferByteOffset, base.Count);
    }

    /// <summary>
    /// One instance whatever the type: the shape is held by the renderer, not in the cache.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static int GetRequiredVertexBufferByteSize(SymbolType symbolType)
    {
        return SymbolInstance.ByteSize;
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public bool TryExtend(SymbolType symbolType)
    {
        if (this.SymbolType != symbolType)
        {
            return false;
        }
        this.Add(1);
        return true;
    }
}
