using System.Runtime.CompilerServices;
using ZenteRix.Graphics.Api;
using SharpDX.Direct3D11;
namespace ZenteRix.Graphics.Renderer.DirectX;

/// <summary>
/// A run of consecutive dashed lines of one line style, two vertices each, drawn with a single
/// call from the recorded byte offset.
/// </summary>
internal sealed class DashedLineList : RenderableListBase
{
    private const int VerticesPerLine = 2;

    public DashedLineList(LineStyle lineStyle, DashedLineRenderer renderer, int vertexBufferByteOffset) : base(vertexBufferByteOffset, VerticesPerLine)
    {
        this.LineStyle = lineStyle;
        this.Renderer = renderer;
    }

    public LineStyle LineStyle { get; }
    public DashedLineRenderer Renderer { get; }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public override void Draw(DeviceContext context, Buffer vertexBuffer)
    {
        this.Renderer.Draw(context, this.LineStyle, vertexBuffer, base.VertexBufferByteOffset, base.Count);
    }

    /// <summary>
    /// The same for every style: the pattern is not stored per vertex.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static int GetRequiredVertexBufferByteSize(LineStyle lineStyle)
    {
        return VerticesPerLine * DashedLineVertex.ByteSize;
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public bool TryExtend(LineStyle lineStyle)
    {
        if (this.LineStyle != lineStyle)
        {
            return false;
        }
        this.Add(VerticesPerLine);
        return true;
    }
}
