using SharpDX.Direct3D11;
namespace ZenteRix.Graphics.Renderer.DirectX;

/// <summary>
/// A run of consecutive elements written to the shared vertex buffer from one byte offset, drawn
/// with one call. Count is in the unit the list draws (vertices or instances).
/// </summary>
internal abstract class RenderableListBase
{
    protected RenderableListBase(int vertexBufferByteOffset, int count)
    {
        this.VertexBufferByteOffset = vertexBufferByteOffset;
        this.Count = count;
    }

    public int Count { get; private set; }
    public int VertexBufferByteOffset { get; }

    public abstract void Draw(DeviceContext context, Buffer vertexBuffer);

    protected void Add(int count)
    {
        this.Count += count;
    }
}
