using System.Runtime.CompilerServices;
using ZenteRix.Api.Core;
using ZenteRix.Graphics.Renderer.DirectX.Extensions;
using ZenteRix.Graphics.Renderer.DirectX.Interfaces;
using SharpDX.D3DCompiler;
using SharpDX.Direct3D;
using SharpDX.Direct3D11;
using SharpDX.DXGI;
using SharpDX.Mathematics.Interop;
using Buffer = SharpDX.Direct3D11.Buffer;

namespace ZenteRix.Graphics.Renderer.DirectX;

/// <summary>
/// Draws lines wider than one pixel. The points arrive as a line strip with adjacency (the
/// mirrored point before the first and after the last are the neighbours of the end segments), and
/// the geometry shader widens each segment into a quad of the line width whose ends are mitred
/// with the neighbouring segments, so the joins close. Width and colour go to the shader through
/// constant buffer 1.
/// </summary>
internal sealed class WideLineRenderer : DirectXBase
{
    private const string ShaderSource = @"
cbuffer PerScene : register(b0)
{
    float4 ScreenToClip; // x0, x1, y0, y1
};

cbuffer PerLine : register(b1)
{
    float4 LineColour;
    float HalfWidth;
    float3 Unused;
};

struct VertexData
{
    float2 Position : POSITION;
};

struct PixelInput
{
    float4 Position : SV_POSITION;
};

VertexData VS(VertexData input)
{
    return input;
}

float4 ToClip(float2 position)
{
    return float4(position.x * ScreenToClip.x + ScreenToClip.y, position.y * ScreenToClip.z + ScreenToClip.w, 0, 1);
}

// The direction of a neighbouring segment, or the segment's own when the neighbour has no length.
float2 Direction(float2 from, float2 to, float2 fallback)
{
    float2 delta = to - from;
    return dot(delta, delta) > 1e-8 ? normalize(delta) : fallback;
}

// Half the join across the line at a point: the mitre of the two directions, kept from growing
// without bound at sharp turns.
float2 Mitre(float2 directionIn, float2 directionOut, float2 normal)
{
    float2 tangent = normalize(directionIn + directionOut + normal * 1e-6);
    float2 mitre = float2(-tangent.y, tangent.x);
    return mitre * (HalfWidth / max(dot(mitre, normal), 0.25));
}

[maxvertexcount(4)]
void GS(lineadj VertexData input[4], inout TriangleStream<PixelInput> output)
{
    float2 p0 = input[0].Position;
    float2 p1 = input[1].Position;
    float2 p2 = input[2].Position;
    float2 p3 = input[3].Position;

    float2 delta = p2 - p1;
    if (dot(delta, delta) <= 1e-8)
    {
        return;
    }

    float2 direction = normalize(delta);
    float2 normal = float2(-direction.y, direction.x);
    float2 mitreStart = Mitre(Direction(p0, p1, direction), direction, normal);
    float2 mitreEnd = Mitre(direction, Direction(p2, p3, direction), normal);

    PixelInput vertex;
    vertex.Position = ToClip(p1 + mitreStart);
    output.Append(vertex);
    vertex.Position = ToClip(p1 - mitreStart);
    output.Append(vertex);
    vertex.Position = ToClip(p2 + mitreEnd);
    output.Append(vertex);
    vertex.Position = ToClip(p2 - mitreEnd);
    output.Append(vertex);
    output.RestartStrip();
}

float4 PS(PixelInput input) : SV_TARGET
{
    return LineColour;
}
";

    private readonly IDirect3D direct3D;
    private readonly float[] lineConstants = new float[8];
    private GeometryShader geometryShader;
    private InputLayout inputLayout;
    private Buffer lineConstantsBuffer;
    private PixelShader pixelShader;
    private VertexShader vertexShader;

    private WideLineRenderer(IDirect3D direct3D)
    {
        this.direct3D = direct3D;
    }

    public static WideLineRenderer Create(IDirect3D direct3D)
    {
        var renderer = new WideLineRenderer(direct3D);
        renderer.Init();
        return renderer;
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public void Draw(DeviceContext context, Buffer vertexBuffer, int vertexBufferByteOffset, int vertexCount, int lineWidth, AtlasColor lineColour)
    {
        RawColor4 colour = lineColour.ToRawColor4();
        lineConstants[0] = colour.R;
        lineConstants[1] = colour.G;
        lineConstants[2] = colour.B;
        lineConstants[3] = colour.A;
        lineConstants[4] = lineWidth / 2f;
        context.UpdateSubresource(lineConstants, lineConstantsBuffer);

        context.InputAssembler.InputLayout = inputLayout;
        context.InputAssembler.PrimitiveTopology = PrimitiveTopology.LineStripWithAdjacency;
        context.InputAssembler.SetVertexBuffers(0, new VertexBufferBinding(vertexBuffer, WideLineVertex.ByteSize, vertexBufferByteOffset));
        context.VertexShader.Set(vertexShader);
        context.GeometryShader.Set(geometryShader);
        context.GeometryShader.SetConstantBuffer(1, lineConstantsBuffer);
        context.PixelShader.Set(pixelShader);
        context.PixelShader.SetConstantBuffer(1, lineConstantsBuffer);
        context.Draw(vertexCount, 0);
        context.GeometryShader.Set(null);
    }

    protected override void OnInit()
    {
        SharpDX.Direct3D11.Device device = direct3D.Device;

        using (CompilationResult vertexShaderCode = ShaderBytecode.Compile(ShaderSource, "VS", "vs_4_0"))
        using (CompilationResult geometryShaderCode = ShaderBytecode.Compile(ShaderSource, "GS", "gs_4_0"))
        using (CompilationResult pixelShaderCode = ShaderBytecode.Compile(ShaderSource, "PS", "ps_4_0"))
        {
            vertexShader = new VertexShader(device, vertexShaderCode.Bytecode.Data);
            RegisterResourceForDisposal(vertexShader, "vertexShader");
            geometryShader = new GeometryShader(device, geometryShaderCode.Bytecode.Data);
            RegisterResourceForDisposal(geometryShader, "geometryShader");
            pixelShader = new PixelShader(device, pixelShaderCode.Bytecode.Data);
            RegisterResourceForDisposal(pixelShader, "pixelShader");
            inputLayout = new InputLayout(device, ShaderSignature.GetInputSignature(vertexShaderCode.Bytecode.Data).Data,
            [
                new InputElement("POSITION", 0, Format.R32G32_Float, 0, 0)
            ]);
            RegisterResourceForDisposal(inputLayout, "inputLayout");
        }

        lineConstantsBuffer = Buffer.Create(device, BindFlags.ConstantBuffer, lineConstants);
        RegisterResourceForDisposal(lineConstantsBuffer, "lineConstantsBuffer");
    }
}
