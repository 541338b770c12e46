using System.Runtime.CompilerServices;
using ZenteRix.Graphics.Renderer.DirectX.Extensions;
using ZenteRix.Graphics.Renderer.DirectX.Interfaces;
using SharpDX.D3DCompiler;
using SharpDX.Direct3D11;
using SharpDX.DXGI;
using Buffer = SharpDX.Direct3D11.Buffer;

namespace ZenteRix.Graphics.Renderer.DirectX;

/// <summary>
/// Draws runs of coloured or textured points, lines, triangles and quads from the shared vertex
/// buffer. Quads are drawn as two triangles each through a fixed index buffer (0 1 2, 0 2 3 per
/// quad). The shaders are compiled from the HLSL text below when the renderer is created; they
/// read the screen-to-clip transform from constant buffer 0, which Direct3DRenderer binds.
/// </summary>
internal sealed class PrimitivesRenderer : DirectXBase
{
    /// <summary>
    /// Enough quads for the whole vertex cache filled with the smallest quads (four coloured
    /// vertices of 12 bytes: 1 MiB / 48 bytes).
    /// </summary>
    private const int MaximumQuadCount = 1024 * 1024 / 48 + 1;

    private const string ShaderSource = @"
cbuffer PerScene : register(b0)
{
    float4 ScreenToClip; // x0, x1, y0, y1
};

Texture2D PrimitiveTexture : register(t0);
SamplerState PrimitiveSampler : register(s0);

float4 ToClip(float2 position)
{
    return float4(position.x * ScreenToClip.x + ScreenToClip.y, position.y * ScreenToClip.z + ScreenToClip.w, 0, 1);
}

struct ColouredVertexInput
{
    float2 Position : POSITION;
    float4 Color : COLOR;
};

struct ColouredPixelInput
{
    float4 Position : SV_POSITION;
    float4 Color : COLOR;
};

ColouredPixelInput ColouredVS(ColouredVertexInput input)
{
    ColouredPixelInput output;
    output.Position = ToClip(input.Position);
    output.Color = input.Color;
    return output;
}

float4 ColouredPS(ColouredPixelInput input) : SV_TARGET
{
    return input.Color;
}

struct TexturedVertexInput
{
    float2 Position : POSITION;
    float2 TextureCoordinates : TEXCOORD;
};

struct TexturedPixelInput
{
    float4 Position : SV_POSITION;
    float2 TextureCoordinates : TEXCOORD;
};

TexturedPixelInput TexturedVS(TexturedVertexInput input)
{
    TexturedPixelInput output;
    output.Position = ToClip(input.Position);
    output.TextureCoordinates = input.TextureCoordinates;
    return output;
}

float4 TexturedPS(TexturedPixelInput input) : SV_TARGET
{
    return PrimitiveTexture.Sample(PrimitiveSampler, input.TextureCoordinates);
}
";

    private readonly IDirect3D direct3D;
    private InputLayout colouredInputLayout;
    private PixelShader colouredPixelShader;
    private VertexShader colouredVertexShader;
    private Buffer quadIndexBuffer;
    private InputLayout texturedInputLayout;
    private PixelShader texturedPixelShader;
    private VertexShader texturedVertexShader;

    private PrimitivesRenderer(IDirect3D direct3D)
    {
        this.direct3D = direct3D;
    }

    public static PrimitivesRenderer Create(IDirect3D direct3D)
    {
        var renderer = new PrimitivesRenderer(direct3D);
        renderer.Init();
        return renderer;
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public void Draw(DeviceContext context, PrimitiveType primitiveType, Buffer vertexBuffer, int vertexBufferByteOffset, int vertexCount)
    {
        context.InputAssembler.InputLayout = colouredInputLayout;
        context.InputAssembler.SetVertexBuffers(0, new VertexBufferBinding(vertexBuffer, ColouredVertex.ByteSize, vertexBufferByteOffset));
        context.VertexShader.Set(colouredVertexShader);
        context.GeometryShader.Set(null);
        context.PixelShader.Set(colouredPixelShader);
        DrawPrimitives(context, primitiveType, vertexCount);
    }

    /// <summary>
    /// With disableBlending the texture overwrites what is below it; the blend state bound before
    /// is put back after the draw.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public void Draw(DeviceContext context, PrimitiveType primitiveType, ShaderResourceView texture, bool disableBlending, Buffer vertexBuffer, int vertexBufferByteOffset, int vertexCount)
    {
        context.InputAssembler.InputLayout = texturedInputLayout;
        context.InputAssembler.SetVertexBuffers(0, new VertexBufferBinding(vertexBuffer, TexturedVertex.ByteSize, vertexBufferByteOffset));
        context.VertexShader.Set(texturedVertexShader);
        context.GeometryShader.Set(null);
        context.PixelShader.Set(texturedPixelShader);
        context.PixelShader.SetShaderResource(0, texture);

        if (disableBlending)
        {
            using BlendState blendState = context.OutputMerger.GetBlendState(out var blendFactor, out int sampleMask);
            context.OutputMerger.SetBlendState(direct3D.DisabledBlendState);
            DrawPrimitives(context, primitiveType, vertexCount);
            context.OutputMerger.SetBlendState(blendState, blendFactor, sampleMask);
        }
        else
        {
            DrawPrimitives(context, primitiveType, vertexCount);
        }

        context.PixelShader.SetShaderResource(0, null);
    }

    protected override void OnInit()
    {
        SharpDX.Direct3D11.Device device = direct3D.Device;

        using (CompilationResult vertexShaderCode = ShaderBytecode.Compile(ShaderSource, "ColouredVS", "vs_4_0"))
        using (CompilationResult pixelShaderCode = ShaderBytecode.Compile(ShaderSource, "ColouredPS", "ps_4_0"))
        {
            colouredVertexShader = new VertexShader(device, vertexShaderCode.Bytecode.Data);
            RegisterResourceForDisposal(colouredVertexShader, "colouredVertexShader");
            colouredPixelShader = new PixelShader(device, pixelShaderCode.Bytecode.Data);
            RegisterResourceForDisposal(colouredPixelShader, "colouredPixelShader");
            colouredInputLayout = new InputLayout(device, ShaderSignature.GetInputSignature(vertexShaderCode.Bytecode.Data).Data,
            [
                new InputElement("POSITION", 0, Format.R32G32_Float, 0, 0),
                new InputElement("COLOR", 0, Format.B8G8R8A8_UNorm, 8, 0)
            ]);
            RegisterResourceForDisposal(colouredInputLayout, "colouredInputLayout");
        }

        using (CompilationResult vertexShaderCode = ShaderBytecode.Compile(ShaderSource, "TexturedVS", "vs_4_0"))
        using (CompilationResult pixelShaderCode = ShaderBytecode.Compile(ShaderSource, "TexturedPS", "ps_4_0"))
        {
            texturedVertexShader = new VertexShader(device, vertexShaderCode.Bytecode.Data);
            RegisterResourceForDisposal(texturedVertexShader, "texturedVertexShader");
            texturedPixelShader = new PixelShader(device, pixelShaderCode.Bytecode.Data);
            RegisterResourceForDisposal(texturedPixelShader, "texturedPixelShader");
            texturedInputLayout = new InputLayout(device, ShaderSignature.GetInputSignature(vertexShaderCode.Bytecode.Data).Data,
            [
                new InputElement("POSITION", 0, Format.R32G32_Float, 0, 0),
                new InputElement("TEXCOORD", 0, Format.R32G32_Float, 8, 0)
            ]);
            RegisterResourceForDisposal(texturedInputLayout, "texturedInputLayout");
        }

        var quadIndices = new int[MaximumQuadCount * 6];
        for (int quad = 0, index = 0; quad < MaximumQuadCount; quad++)
        {
            int firstVertex = quad * 4;
            quadIndices[index++] = firstVertex;
            quadIndices[index++] = firstVertex + 1;
            quadIndices[index++] = firstVertex + 2;
            quadIndices[index++] = firstVertex;
            quadIndices[index++] = firstVertex + 2;
            quadIndices[index++] = firstVertex + 3;
        }
        quadIndexBuffer = Buffer.Create(device, BindFlags.IndexBuffer, quadIndices);
        RegisterResourceForDisposal(quadIndexBuffer, "quadIndexBuffer");
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    private void DrawPrimitives(DeviceContext context, PrimitiveType primitiveType, int vertexCount)
    {
        context.InputAssembler.PrimitiveTopology = primitiveType.Topology();
        if (primitiveType == PrimitiveType.Quad)
        {
            context.InputAssembler.SetIndexBuffer(quadIndexBuffer, Format.R32_UInt, 0);
            context.DrawIndexed(vertexCount / 4 * 6, 0, 0);
        }
        else
        {
            context.Draw(vertexCount, 0);
        }
    }
}
