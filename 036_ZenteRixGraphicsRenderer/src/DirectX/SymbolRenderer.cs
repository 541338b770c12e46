using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using ZenteRix.Graphics.Api;
using ZenteRix.Graphics.Renderer.DirectX.Extensions;
using ZenteRix.Graphics.Renderer.DirectX.Interfaces;
using SharpDX.D3DCompiler;
using SharpDX.Direct3D11;
using SharpDX.DXGI;
using SharpDX.Mathematics.Interop;
using Buffer = SharpDX.Direct3D11.Buffer;

namespace ZenteRix.Graphics.Renderer.DirectX;

/// <summary>
/// Draws runs of symbols as instanced line lists: each symbol type has its outline (the vertices
/// that <see cref="DirectXExtensions.VertexCount(SymbolType)"/> counts, in pixels about the centre,
/// and the line segments joining them) in buffers of its own, and each instance in the shared
/// vertex buffer moves it to its centre and gives it its colour. The filled arrow head is drawn as
/// a triangle list, its one triangle joining its tip and barbs.
/// </summary>
internal sealed class SymbolRenderer : DirectXBase
{
    /// <summary>
    /// Half the width of a symbol in pixels.
    /// </summary>
    private const float HalfSize = 4f;

    private static readonly SymbolType[] SymbolTypes =
    [
        SymbolType.Square, SymbolType.Circle, SymbolType.ClosedArrowHead, SymbolType.OpenArrowHead, SymbolType.FilledArrowHead
    ];

    private const string ShaderSource = @"
cbuffer PerScene : register(b0)
{
    float4 ScreenToClip; // x0, x1, y0, y1
};

struct VertexInput
{
    float2 Offset : POSITION;
    float2 Centre : INSTANCEPOSITION;
    float4 Color : COLOR;
};

struct PixelInput
{
    float4 Position : SV_POSITION;
    float4 Color : COLOR;
};

PixelInput VS(VertexInput input)
{
    PixelInput output;
    float2 position = input.Centre + input.Offset;
    output.Position = float4(position.x * ScreenToClip.x + ScreenToClip.y, position.y * ScreenToClip.z + ScreenToClip.w, 0, 1);
    output.Color = input.Color;
    return output;
}

float4 PS(PixelInput input) : SV_TARGET
{
    return input.Color;
}
";

    private readonly IDirect3D direct3D;
    private readonly Dictionary<SymbolType, SymbolGeometry> geometries = new Dictionary<SymbolType, SymbolGeometry>();
    private Buffer indexBuffer;
    private InputLayout inputLayout;
    private PixelShader pixelShader;
    private Buffer shapeVertexBuffer;
    private VertexShader vertexShader;

    private SymbolRenderer(IDirect3D direct3D)
    {
        this.direct3D = direct3D;
    }

    public static SymbolRenderer Create(IDirect3D direct3D)
    {
        var renderer = new SymbolRenderer(direct3D);
        renderer.Init();
        return renderer;
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public void Draw(DeviceContext context, SymbolType symbolType, Buffer vertexBuffer, int vertexBufferByteOffset, int instanceCount)
    {
        // The topology is asked first: a symbol type with no Direct3D outline throws there.
        context.InputAssembler.PrimitiveTopology = symbolType.Topology();
        SymbolGeometry geometry = geometries[symbolType];

        context.InputAssembler.InputLayout = inputLayout;
        context.InputAssembler.SetVertexBuffers(0,
            new VertexBufferBinding(shapeVertexBuffer, sizeof(float) * 2, 0),
            new VertexBufferBinding(vertexBuffer, SymbolInstance.ByteSize, vertexBufferByteOffset));
        context.InputAssembler.SetIndexBuffer(indexBuffer, Format.R32_UInt, 0);
        context.VertexShader.Set(vertexShader);
        context.GeometryShader.Set(null);
        context.PixelShader.Set(pixelShader);
        context.DrawIndexedInstanced(geometry.IndexCount, instanceCount, geometry.StartIndex, geometry.BaseVertex, 0);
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
                new InputElement("POSITION", 0, Format.R32G32_Float, 0, 0, InputClassification.PerVertexData, 0),
                new InputElement("INSTANCEPOSITION", 0, Format.R32G32_Float, 0, 1, InputClassification.PerInstanceData, 1),
                new InputElement("COLOR", 0, Format.B8G8R8A8_UNorm, 8, 1, InputClassification.PerInstanceData, 1)
            ]);
            RegisterResourceForDisposal(inputLayout, "inputLayout");
        }

        var vertices = new List<RawVector2>();
        var indices = new List<int>();
        foreach (SymbolType symbolType in SymbolTypes)
        {
            var geometry = new SymbolGeometry { BaseVertex = vertices.Count, StartIndex = indices.Count };
            RawVector2[] outline = GetOutline(symbolType);
            int[] segments = GetSegments(symbolType);
            vertices.AddRange(outline);
            indices.AddRange(segments);
            geometry.IndexCount = segments.Length;
            geometries.Add(symbolType, geometry);
        }

        shapeVertexBuffer = Buffer.Create(device, BindFlags.VertexBuffer, vertices.ToArray());
        RegisterResourceForDisposal(shapeVertexBuffer, "shapeVertexBuffer");
        indexBuffer = Buffer.Create(device, BindFlags.IndexBuffer, indices.ToArray());
        RegisterResourceForDisposal(indexBuffer, "indexBuffer");
    }

    /// <summary>
    /// The outline's vertices about the centre; arrow heads point up (tip, the two barbs, and the
    /// middle of the base).
    /// </summary>
    private static RawVector2[] GetOutline(SymbolType symbolType)
    {
        var outline = new RawVector2[symbolType.VertexCount()];
        switch (symbolType)
        {
            case SymbolType.Square:
                outline[0] = new RawVector2(-HalfSize, -HalfSize);
                outline[1] = new RawVector2(HalfSize, -HalfSize);
                outline[2] = new RawVector2(HalfSize, HalfSize);
                outline[3] = new RawVector2(-HalfSize, HalfSize);
                break;
            case SymbolType.Circle:
                for (int i = 0; i < outline.Length; i++)
                {
                    double angle = 2 * Math.PI * i / outline.Length;
                    outline[i] = new RawVector2((float)(HalfSize * Math.Cos(angle)), (float)(HalfSize * Math.Sin(angle)));
                }
                break;
            default:
                outline[0] = new RawVector2(0, -HalfSize);
                outline[1] = new RawVector2(-HalfSize, HalfSize);
                outline[2] = new RawVector2(HalfSize, HalfSize);
                outline[3] = new RawVector2(0, HalfSize);
                break;
        }
        return outline;
    }

    /// <summary>
    /// Pairs of outline vertices joined by a line: closed shapes go round; the open arrow head has
    /// its two barbs only; the filled one is the triangle of its tip and barbs.
    /// </summary>
    private static int[] GetSegments(SymbolType symbolType)
    {
        switch (symbolType)
        {
            case SymbolType.OpenArrowHead:
                return [0, 1, 0, 2];
            case SymbolType.ClosedArrowHead:
                return [0, 1, 1, 2, 2, 0];
            case SymbolType.FilledArrowHead:
                return [0, 1, 2];
            default:
                int count = symbolType.VertexCount();
                var segments = new int[count * 2];
                for (int i = 0; i < count; i++)
                {
                    segments[2 * i] = i;
                    segments[2 * i + 1] = (i + 1) % count;
                }
                return segments;
        }
    }

    private sealed class SymbolGeometry
    {
        public int BaseVertex { get; set; }
        public int IndexCount { get; set; }
        public int StartIndex { get; set; }
    }
}
