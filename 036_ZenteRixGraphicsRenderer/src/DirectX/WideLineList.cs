using System.Runtime.CompilerServices;
using ZenteRix.Api.Core;
using SharpDX.Direct3D11;
namespace ZenteRix.Graphics.Renderer.DirectX;

/// <summary>
/// One wide line: its points plus the extrapolated point before the first and after the last,
/// drawn as a line strip with adjacency in one width and colour.
/// </summary>
internal sealed class WideLineList : RenderableListBase
{
    /// <summary>
    /// The point mirrored before the first and the one mirrored after the last.
    /// </summary>
    private const int AdjacentVertexCount = 2;

    public WideLineList(int pointCount, int lineWidth, AtlasColor lineColour, WideLineRenderer renderer, int vertexBufferByteOffset) : base(vertexBufferByteOffset, pointCount + AdjacentVertexCount)
    {
        this.LineWidth = lineWidth;
        this.LineColour = lineColour;
        this.Renderer = renderer;
    }

    public AtlasColor LineColour { get; }
    public int LineWidth { get; }
    public WideLineRenderer Renderer { get; }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public override void Draw(DeviceContext context, Buffer vertexBuffer)
    {
        this.Renderer.Draw(context, vertexBuffer, base.VertexBufferByteOffset, base.Count, this.LineWidth, this.LineColour);
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static int GetRequiredVertexBufferByteSize(int pointCount)
    {
        return (pointCount + AdjacentVertexCount) * WideLineVertex.ByteSize;
    }
}
