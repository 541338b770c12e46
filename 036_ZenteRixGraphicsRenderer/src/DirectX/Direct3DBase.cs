/*
 * Sets up a single-threaded Direct3D 11 device, its immediate context and the fixed pipeline state
 * used for flat 2D drawing: one render target bound without a depth buffer, a full-client
 * viewport, no culling or depth/stencil testing, source-over alpha blending and a wrapping linear
 * sampler in pixel shader slot 0. Subclasses supply the device and the render-target texture
 * through two abstract factories, which OnInit calls in that order before building everything else
 * on that device. Every other created object is registered for disposal with the base class, while
 * the context and device are disposed directly after the base cleanup. Adapter details are logged
 * only by the first instance to initialise.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.Runtime.CompilerServices;
using ZenteRix.Api.Core;
using ZenteRix.Api.Core.Diagnostics;
using ZenteRix.Api.Work;
using ZenteRix.Diagnostics.Tracer;
using ZenteRix.Graphics.Api;
using ZenteRix.Graphics.Renderer.DirectX.Extensions;
using ZenteRix.Graphics.Renderer.DirectX.Interfaces;
using SharpDX;
using SharpDX.Direct3D;
using SharpDX.Direct3D11;
using SharpDX.DXGI;
using Device = SharpDX.Direct3D11.Device;

namespace ZenteRix.Graphics.Renderer.DirectX
{
    internal abstract class Direct3DBase : DirectXBase, IDirect3D
    {
        #region Shared Fields

        /// <summary>
        /// Static and created set. OnInit checks and resets it, so adapter information is logged by
        /// the first instance only and skipped by later ones.
        /// </summary>
        private static readonly Event shouldDisplayAdapterInformation = new Event(true);

        #endregion

        #region Fields

        private readonly ClientDetails clientDetails;

        private BlendState alphaBlendState;

        private DepthStencilState depthStencilState;

        private RasterizerState rasterizerState;

        private RenderTargetView renderView;

        private SamplerState samplerState;

        #endregion

        #region Constructors

        /// <summary>
        /// Feature level 10.0 is the least the renderers' shaders (vs/gs/ps 4.0) run on; the
        /// highest the adapter supports is taken.
        /// </summary>
        protected Direct3DBase(ILogger logger, GraphicsOptions graphicsOptions, ClientDetails clientDetails)
        {
            Logger = logger;
            GraphicsOptions = graphicsOptions;
            this.clientDetails = clientDetails;
            // Listed highest first. Level 11.1 is absent, so it is never requested, even though
            // DisplayAdapterInformation reports whether it is supported.
            FeatureLevels = new[] { FeatureLevel.Level_11_0, FeatureLevel.Level_10_1, FeatureLevel.Level_10_0 };
        }

        #endregion

        #region Public Properties

        public ClientDetails ClientDetails
        {
            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            get { return clientDetails; }
        }

        public DeviceContext Context { get; private set; }

        public Device Device { get; private set; }

        /// <summary>
        /// BgraSupport is the flag Direct2D interop on a Direct3D 11 device requires, and the
        /// Direct2D path in Direct3DGraphics is built on this object. SingleThreaded matches the
        /// single immediate context used here.
        /// </summary>
        protected DeviceCreationFlags DeviceCreationFlags
        {
            get { return DeviceCreationFlags.BgraSupport | DeviceCreationFlags.PreventThreadingOptimizations | DeviceCreationFlags.SingleThreaded; }
        }

        public BlendState DisabledBlendState { get; private set; }

        protected FeatureLevel[] FeatureLevels { get; }

        public GraphicsOptions GraphicsOptions { get; }

        protected ILogger Logger { get; }

        public Texture2D RenderTarget { get; private set; }

        /// <summary>
        /// Count 1 and quality 0 mean no multisampling, so textures and views created against this
        /// description are single-sample.
        /// </summary>
        protected SampleDescription SampleDescription
        {
            get { return new SampleDescription(1, 0); }
        }

        #endregion

        #region IDirect3D Implementation

        public virtual void BeginDraw()
        {
        }

        public virtual void EndDraw()
        {
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Requires OnInit to have run, since Context and renderView are set there. Only colour is
        /// cleared, because no depth-stencil view is ever bound.
        /// </summary>
        public void Clear(AtlasColor colour)
        {
            Context.ClearRenderTargetView(renderView, colour.ToRawColor4());
        }

        #endregion

        #region Protected Methods

        /// <summary>
        /// After the base cleanup, ClearState unbinds every resource and state from the pipeline,
        /// then the context is disposed before the device that created it.
        /// </summary>
        protected override void OnDisposeManagedResources()
        {
            base.OnDisposeManagedResources();

            Context.ClearState();
            Context.Dispose();
            Device.Dispose();
        }

        protected override void OnInit()
        {
            if (shouldDisplayAdapterInformation.ResetAndReturnIfWasSet()) DisplayAdapterInformation(Logger);

            // The device must exist before anything below, because every resource and state is
            // created on it.
            Device = CreateD3D11Device();
            Device.DebugName = GenerateDebugName<Direct3DBase>("Device");

            // All pipeline state set later in this method goes onto this immediate context.
            Context = Device.ImmediateContext;
            Context.DebugName = GenerateDebugName<Direct3DBase>("Context");

            // Called only after Device is assigned, so an override can create the texture on it.
            RenderTarget = CreateD3D11RenderTarget();
            RegisterResourceForDisposal(RenderTarget, "RenderTarget");

            renderView = new RenderTargetView(Device, RenderTarget);
            RegisterResourceForDisposal(renderView, "renderView");

            // Binds a render target with no depth-stencil view, which fits the disabled depth and
            // stencil testing below.
            Context.OutputMerger.SetTargets(renderView);

            // Maps clip space onto the client's pixel size. For example, with a width of 1920, x =
            // -1 lands on pixel 0 and x = 1 lands on pixel 1920.
            Context.Rasterizer.SetViewport(0, 0, ClientDetails.PixelWidth, ClientDetails.PixelHeight);

            var rasterizerDescription = RasterizerStateDescription.Default();
            rasterizerDescription.IsAntialiasedLineEnabled = GraphicsOptions.Antialiasing;
            rasterizerDescription.IsDepthClipEnabled = false;
            // With culling off, triangles show whichever way they are wound. Depth clipping is
            // also off, so geometry is not dropped by its z value.
            rasterizerDescription.CullMode = CullMode.None;
            rasterizerDescription.FillMode = FillMode.Solid;

            rasterizerState = new RasterizerState(Device, rasterizerDescription);
            RegisterResourceForDisposal(rasterizerState, "rasterizerState");

            var blendStateDescription = BlendStateDescription.Default();
            // Colour becomes src × srcAlpha + dst × (1 − srcAlpha), and alpha becomes the source
            // alpha. For example, pure red at alpha 0.25 over white gives R = 0.25 + 0.75 = 1, G =
            // B = 0.75, and alpha 0.25.
            blendStateDescription.RenderTarget[0].BlendOperation = BlendOperation.Add;
            blendStateDescription.RenderTarget[0].SourceBlend = BlendOption.SourceAlpha;
            blendStateDescription.RenderTarget[0].DestinationBlend = BlendOption.InverseSourceAlpha;
            blendStateDescription.RenderTarget[0].SourceAlphaBlend = BlendOption.One;
            blendStateDescription.RenderTarget[0].DestinationAlphaBlend = BlendOption.Zero;
            blendStateDescription.RenderTarget[0].AlphaBlendOperation = BlendOperation.Add;
            blendStateDescription.RenderTarget[0].IsBlendEnabled = true;
            alphaBlendState = new BlendState(Device, blendStateDescription);
            RegisterResourceForDisposal(alphaBlendState, "alphaBlendState");

            // The description is reset to its defaults to build an opaque state. That state is
            // exposed as DisabledBlendState for callers, while only alphaBlendState is bound
            // below.
            blendStateDescription = BlendStateDescription.Default();
            blendStateDescription.RenderTarget[0].IsBlendEnabled = false;
            DisabledBlendState = new BlendState(Device, blendStateDescription);
            RegisterResourceForDisposal(DisabledBlendState, nameof(DisabledBlendState));

            var depthStencilStateDescription = DepthStencilStateDescription.Default();
            // With depth and stencil tests off, whatever is drawn later simply covers what was
            // drawn earlier.
            depthStencilStateDescription.IsDepthEnabled = false;
            depthStencilStateDescription.IsStencilEnabled = false;
            depthStencilState = new DepthStencilState(Device, depthStencilStateDescription);
            RegisterResourceForDisposal(depthStencilState, "depthStencilState");

            var samplerStateDescription = SamplerStateDescription.Default();
            // Trilinear filtering with wrap addressing, so a coordinate outside 0..1 repeats. For
            // example, u = 1.25 samples the same texel as u = 0.25.
            samplerStateDescription.Filter = Filter.MinMagMipLinear;
            samplerStateDescription.AddressU = TextureAddressMode.Wrap;
            samplerStateDescription.AddressV = TextureAddressMode.Wrap;
            samplerState = new SamplerState(Device, samplerStateDescription);
            RegisterResourceForDisposal(samplerState, "samplerState");

            // The states are bound only after all of them have been created. They stay on the
            // context until something else replaces them or ClearState runs.
            Context.Rasterizer.State = rasterizerState;
            Context.OutputMerger.SetBlendState(alphaBlendState);
            Context.OutputMerger.SetDepthStencilState(depthStencilState);
            Context.PixelShader.SetSampler(0, samplerState);
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Enumerates adapters through a DXGI factory and treats adapter 0 as the one in use. It
        /// picks as "preferred" the adapter with the most dedicated video memory, and logs a
        /// warning when that is not adapter 0.
        /// </summary>
        private static void DisplayAdapterInformation(ILogger logger)
        {
            using var factory = new Factory1();
            var adapters = factory.Adapters1;
            // With no adapters, this yields null and only the error is logged.
            var adapter = adapters.Length > 0 ? adapters[0] : default;
            if (adapter == null)
            {
                logger.Error("Failed to initialize graphics adapter");
            }
            else
            {
                var numAdapters = adapters.Length;
                logger.Information("Found {0} graphics adapters", numAdapters);

                Adapter1 preferedAdapter = null;
                for (var i = 0; i < numAdapters; i++)
                {
                    var a = adapters[i];
                    // The strict less-than keeps the earlier adapter on a tie. For example, with
                    // adapters of 2 GB and 8 GB, the second becomes preferred.
                    if (preferedAdapter == null || (long)preferedAdapter.Description.DedicatedVideoMemory < (long)a.Description.DedicatedVideoMemory) preferedAdapter = a;

                    logger.Information("Graphics Adapter {0}{1}", i, a == adapter ? " (USED BY ATLAS) " : string.Empty);
                    logger.Information("  {0, -25}: {1}", "Description", a.Description.Description);
                    logger.Information("  {0, -25}: {1}", "Dedicated Video Memory", ReportWriter.GetSizeReadable((long)a.Description.DedicatedVideoMemory));
                    logger.Information("  {0, -25}: {1}", "Dedicated System Memory", ReportWriter.GetSizeReadable((long)a.Description.DedicatedSystemMemory));
                    logger.Information("  {0, -25}: {1}", "Shared System Memory", ReportWriter.GetSizeReadable((long)a.Description.SharedSystemMemory));
                    logger.Information("  {0, -25}: {1}", "Vendor Id", a.Description.VendorId.ToString(CultureInfo.InvariantCulture));
                    logger.Information("  {0, -25}: {1}", "Device Id", a.Description.DeviceId.ToString(CultureInfo.InvariantCulture));
                    logger.Information("  {0, -25}: {1}", "Luid", a.Description.Luid.ToString(CultureInfo.InvariantCulture));
                    logger.Information("  {0, -25}: {1}", "Revision", a.Description.Revision.ToString(CultureInfo.InvariantCulture));
                    logger.Information("  {0, -25}: {1}", "DirectX 11.1 Supported?", Device.IsSupportedFeatureLevel(FeatureLevel.Level_11_1).ToString());
                    logger.Information("  {0, -25}: {1}", "DirectX 11.0 Supported?", Device.IsSupportedFeatureLevel(FeatureLevel.Level_11_0).ToString());
                    logger.Information("  {0, -25}: {1}", "DirectX 10.1 Supported?", Device.IsSupportedFeatureLevel(FeatureLevel.Level_10_1).ToString());
                    logger.Information("  {0, -25}: {1}", "DirectX 10.0 Supported?", Device.IsSupportedFeatureLevel(FeatureLevel.Level_10_0).ToString());
                }

                logger.Information("Successfully initialized graphics adapter");

                if (preferedAdapter == null) return;

                if (adapter != preferedAdapter)
                    logger.Warning("ATLAS is not currently using the preferred Graphics Adapter (using \"{0}\" instead of \"{1}\").",
                        adapter.Description.Description,
                        preferedAdapter.Description.Description);

                foreach (var t in adapters) t.Dispose();
            }
        }

        /// <summary>
        /// Compiled away, together with its call sites, unless the DEBUG_LAYER symbol is defined.
        /// It queries the debug interface and lists the live device objects in detail.
        /// </summary>
        [Conditional("DEBUG_LAYER")]
        private static void ReportLiveObjects(Device device)
        {
            using var deviceDebug = device.QueryInterface<DeviceDebug>();

            deviceDebug.ReportLiveDeviceObjects(ReportingLevel.Detail);
        }

        #endregion

        #region Instance API

        /// <summary>
        /// OnInit calls these in this order. This class owns the results: the device is disposed in
        /// OnDisposeManagedResources, and the texture is registered for disposal.
        /// </summary>
        protected abstract Device CreateD3D11Device();
        protected abstract Texture2D CreateD3D11RenderTarget();

        #endregion
    }
}
