using System.Runtime.CompilerServices;
using ZenteRix.Graphics.Api;
using ZenteRix.Graphics.Renderer.DirectX.Interfaces;
using SharpDX.D3DCompiler;
using SharpDX.Direct3D;
using SharpDX.Direct3D11;
using SharpDX.DXGI;
using Buffer = SharpDX.Direct3D11.Buffer;

namespace ZenteRix.Graphics.Renderer.DirectX;

/// <summary>
/// Draws runs of one-pixel dashed lines. Each line carries its length along it (0 at the start
/// vertex), and the pixel shader keeps a pixel only where the line style's on/off sequence is on
/// at (distance + offset) modulo the pattern length, as the GDI path steps through the sequence.
/// The style goes to the shader through constant buffer 1: its sequence as a bit mask
/// (LineStyle.Value), the pattern length and the offset.
/// </summary>
internal sealed class DashedLineRenderer : DirectXBase
{
    private const string ShaderSource = @"
cbuffer PerScene : register(b0)
{
    float4 ScreenToClip; // x0, x1, y0, y1
};

cbuffer PerLineStyle : register(b1)
{
    int PatternValue;
    int PatternLength;
    int PatternOffset;
    int Unused;
};

struct VertexInput
{
    float2 Position : POSITION;
    float4 Color : COLOR;
    float Length : LENGTH;
};

struct PixelInput
{
    float4 Position : SV_POSITION;
    float4 Color : COLOR;
    float Length : LENGTH;
};

PixelInput VS(VertexInput input)
{
    PixelInput output;
    output.Position = float4(input.Position.x * ScreenToClip.x + ScreenToClip.y, input.Position.y * ScreenToClip.z + ScreenToClip.w, 0, 1);
    output.Color = input.Color;
    output.Length = input.Length;
    return output;
}

float4 PS(PixelInput input) : SV_TARGET
{
    int patternIndex = ((int)floor(input.Length) + PatternOffset) % PatternLength;
    if (((PatternValue >> patternIndex) & 1) == 0)
    {
        discard;
    }
    return input.Color;
}
";

    private readonly IDirect3D direct3D;
    private readonly int[] lineStyleConstants = new int[4];
    private InputLayout inputLayout;
    private Buffer lineStyleConstantsBuffer;
    private PixelShader pixelShader;
    private VertexShader vertexShader;

    private DashedLineRenderer(IDirect3D direct3D)
    {
        this.direct3D = direct3D;
    }

    public static DashedLineRenderer Create(IDirect3D direct3D)
    {
        var renderer = new DashedLineRenderer(direct3D);
        renderer.Init();
        return renderer;
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public void Draw(DeviceContext context, LineStyle lineStyle, Buffer vertexBuffer, int vertexBufferByteOffset, int vertexCount)
    {
        lineStyleConstants[0] = lineStyle.Value;
        lineStyleConstants[1] = lineStyle.Length;
        lineStyleConstants[2] = lineStyle.Offset;
        context.UpdateSubresource(lineStyleConstants, lineStyleConstantsBuffer);

        context.InputAssembler.InputLayout = inputLayout;
        context.InputAssembler.PrimitiveTopology = PrimitiveTopology.LineList;
        context.InputAssembler.SetVertexBuffers(0, new VertexBufferBinding(vertexBuffer, DashedLineVertex.ByteSize, vertexBufferByteOffset));
        context.VertexShader.Set(vertexShader);
        context.GeometryShader.Set(null);
        context.PixelShader.Set(pixelShader);
        context.PixelShader.SetConstantBuffer(1, lineStyleConstantsBuffer);
        context.Draw(vertexCount, 0);
    }

    protected override void OnInit()
    {
        SharpDX.Direct3D11.Device device = direct3D.Device;

        using (CompilationResult vertexShaderCode = ShaderBytecode.Compile(ShaderSource, "VS", "vs_4_0"))
        using (CompilationResult pixelShaderCode = ShaderBytecode.Compile(ShaderSource, "PS", "ps_4_0"))
        {
            vertexShader = new VertexShader(device, vertexShaderCode.Bytecode.Data);
            RegisterResourceForDisposal(vertexShader, "vertexShader");
            pixelShader = new PixelShader(device, pixelShaderCode.Bytecode.Data);
            RegisterResourceForDisposal(pixelShader, "pixelShader");
            inputLayout = new InputLayout(device, ShaderSignature.GetInputSignature(vertexShaderCode.Bytecode.Data).Data,
            [
                new InputElement("POSITION", 0, Format.R32G32_Float, 0, 0),
                new InputElement("COLOR", 0, Format.B8G8R8A8_UNorm, 8, 0),
                new InputElement("LENGTH", 0, Format.R32_Float, 12, 0)
            ]);
            RegisterResourceForDisposal(inputLayout, "inputLayout");
        }

        lineStyleConstantsBuffer = Buffer.Create(device, BindFlags.ConstantBuffer, lineStyleConstants);
        RegisterResourceForDisposal(lineStyleConstantsBuffer, "lineStyleConstantsBuffer");
    }
}
