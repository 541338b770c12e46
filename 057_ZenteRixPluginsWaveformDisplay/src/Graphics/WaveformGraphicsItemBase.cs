/*
 * Base for waveform scene items. It keeps the waveform scene and graphics context given at
 * construction and routes IWaveformGraphicsItem calls to RefreshGraphics and an overridable border
 * hook. The graphics update is sealed, so derived items add behaviour through protected virtual
 * hooks that do nothing by default.
 */
#region Using directives

using ZenteRix.Api.Core.Diagnostics;
using ZenteRix.Graphics.Api;
using ZenteRix.Graphics.Api.Interfaces;
using ZenteRix.Plugins.WaveformDisplay.Graphics.Interfaces;

#endregion

namespace ZenteRix.Plugins.WaveformDisplay.Graphics
{
    /// <summary>
    /// Adapts the graphics item to the waveform scene.
    /// </summary>
    internal abstract class WaveformGraphicsItemBase : GraphicsItemBase, IWaveformGraphicsItem
    {
        /// <summary>
        /// The scene goes to the base class and is also kept under its waveform type.
        /// </summary>
        protected WaveformGraphicsItemBase(ILogger logger, IWaveformScene scene, IGraphicsContext context)
            : base(logger, scene)
        {
            Context = context;
            Scene = scene;
        }

        public IWaveformScene Scene { get; }

        protected IGraphicsContext Context { get; }

        #region IWaveformGraphicsItem Members

        /// <summary>
        /// Reachable only through IWaveformGraphicsItem.
        /// </summary>
        void IWaveformGraphicsItem.Invalidate()
        {
            RefreshGraphics();
        }

        void IWaveformGraphicsItem.UpdateBorder(IGraphicsMeasurement measurement, IBorderConfiguration border,
            bool firstPass)
        {
            OnUpdateBorder(measurement, border, firstPass);
        }

        #endregion

        /// <summary>
        /// Sealed, so derived items override the measurement overload instead, which renders
        /// nothing by default.
        /// </summary>
        protected sealed override RenderType OnUpdate(IGraphics graphics)
        {
            return OnUpdate(graphics);
        }

        protected virtual RenderType OnUpdate(IGraphicsMeasurement measurement)
        {
            return RenderType.None;
        }

        protected virtual void OnUpdateBorder(IGraphicsMeasurement measurement, IBorderConfiguration border,
            bool firstPass)
        {
        }
    }
}
