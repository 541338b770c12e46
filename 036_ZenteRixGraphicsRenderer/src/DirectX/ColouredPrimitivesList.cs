/*
 * Groups consecutive primitives of one type into a single draw over a shared vertex buffer. The
 * constructor starts the group with one primitive's vertices at a byte offset in that buffer.
 * TryExtend adds another primitive's vertices only when its type matches. Draw then passes the
 * offset and the total vertex count to the renderer in one call.
 */
using System.Runtime.CompilerServices;
using ZenteRix.Graphics.Renderer.DirectX.Extensions;
using SharpDX.Direct3D11;
namespace ZenteRix.Graphics.Renderer.DirectX;

internal sealed class ColouredPrimitivesList : RenderableListBase
{
    public ColouredPrimitivesList(PrimitiveType primitiveType, PrimitivesRenderer renderer, int vertexBufferByteOffset) : base(vertexBufferByteOffset, primitiveType.VertexCount())
    {
        this.PrimitiveType = primitiveType;
        this.Renderer = renderer;
    }

    public PrimitiveType PrimitiveType { get; }
    public PrimitivesRenderer Renderer { get; }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public override void Draw(DeviceContext context, Buffer vertexBuffer)
    {
        this.Renderer.Draw(context, this.PrimitiveType, vertexBuffer, base.VertexBufferByteOffset, base.Count);
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static int GetRequiredVertexBufferByteSize(PrimitiveType primitiveType)
    {
        // The space one primitive needs is its vertex count times the size of a single vertex.
        return primitiveType.VertexCount() * ColouredVertex.ByteSize;
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public bool TryExtend(PrimitiveType primitiveType)
    {
        // A different type can't join the group, because Draw issues one call with a single
        // PrimitiveType.
        if (this.PrimitiveType != primitiveType)
        {
            return false;
        }
        this.Add(primitiveType.VertexCount());
        return true;
    }
}
