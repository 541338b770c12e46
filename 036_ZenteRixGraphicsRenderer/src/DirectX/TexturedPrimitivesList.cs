using System.Runtime.CompilerServices;
using ZenteRix.Graphics.Renderer.DirectX.Extensions;
using SharpDX.Direct3D11;
namespace ZenteRix.Graphics.Renderer.DirectX;

/// <summary>
/// A run of consecutive textured primitives of one type that share one texture and one blending
/// mode, drawn with a single call from the recorded byte offset.
/// </summary>
internal sealed class TexturedPrimitivesList : RenderableListBase
{
    public TexturedPrimitivesList(PrimitiveType primitiveType, ShaderResourceView texture, bool disableBlending, PrimitivesRenderer renderer, int vertexBufferByteOffset) : base(vertexBufferByteOffset, primitiveType.VertexCount())
    {
        this.PrimitiveType = primitiveType;
        this.Texture = texture;
        this.DisableBlending = disableBlending;
        this.Renderer = renderer;
    }

    public bool DisableBlending { get; }
    public PrimitiveType PrimitiveType { get; }
    public PrimitivesRenderer Renderer { get; }
    public ShaderResourceView Texture { get; }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public override void Draw(DeviceContext context, Buffer vertexBuffer)
    {
        this.Renderer.Draw(context, this.PrimitiveType, this.Texture, this.DisableBlending, vertexBuffer, base.VertexBufferByteOffset, base.Count);
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static int GetRequiredVertexBufferByteSize(PrimitiveType primitiveType)
    {
        return primitiveType.VertexCount() * TexturedVertex.ByteSize;
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public bool TryExtend(PrimitiveType primitiveType, ShaderResourceView texture, bool disableBlending)
    {
        if (this.PrimitiveType != primitiveType || this.Texture != texture || this.DisableBlending != disableBlending)
        {
            return false;
        }
        this.Add(primitiveType.VertexCount());
        return true;
    }
}
