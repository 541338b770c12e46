using ZenteRix.Graphics.Api.Interfaces;
using ZenteRix.Graphics.Renderer.DirectX.Interfaces;
using SharpDX.Direct2D1;
using SharpDX.DXGI;

namespace ZenteRix.Graphics.Renderer.DirectX;

/// <summary>
/// Direct2D drawing on the render target of a Direct3D 11 device (the device is created with BGRA
/// support for this), for what the Direct3D batch does not draw: ellipses and styled wide lines.
/// </summary>
internal sealed class Direct2DGraphics : Direct2DGraphicsBase, IDrawPolylines
{
    private readonly IDirect3D direct3D;

    private Direct2DGraphics(IDirect3D direct3D) : base(direct3D.GraphicsOptions, direct3D.ClientDetails)
    {
        this.direct3D = direct3D;
    }

    public static Direct2DGraphics Create(IDirect3D direct3D)
    {
        var direct2DGraphics = new Direct2DGraphics(direct3D);
        direct2DGraphics.Init();
        return direct2DGraphics;
    }

    /// <summary>
    /// The render target wraps the DXGI surface of the Direct3D render target, so both draw into
    /// the same pixels.
    /// </summary>
    protected override void OnInitDirect2D(out SharpDX.Direct2D1.Factory d2D1Factory, out RenderTarget d2D1RenderTarget)
    {
        d2D1Factory = new SharpDX.Direct2D1.Factory();
        RegisterResourceForDisposal(d2D1Factory, nameof(d2D1Factory));

        using (var surface = direct3D.RenderTarget.QueryInterface<Surface>())
        {
            d2D1RenderTarget = new RenderTarget(d2D1Factory, surface,
                new RenderTargetProperties(new SharpDX.Direct2D1.PixelFormat(Format.Unknown, SharpDX.Direct2D1.AlphaMode.Premultiplied)));
        }
        RegisterResourceForDisposal(d2D1RenderTarget, "d2D1RenderTarget");
    }
}
