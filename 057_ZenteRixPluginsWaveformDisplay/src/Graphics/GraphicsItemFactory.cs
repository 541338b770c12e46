/*
 * Builds each graphics item of the waveform display from the logger the factory holds plus the
 * scene and context passed to that call, returning a new instance every time with nothing cached.
 * Some items depend on others: both cursor kinds take an existing cursor-lines item, the y-scales
 * take a parameters item, and the grid takes y-scales and a timebase. Callers must therefore
 * create those dependencies first and pass them in.
 */
using System.Diagnostics.CodeAnalysis;

using ZenteRix.Api.Core.Diagnostics;
using ZenteRix.Plugins.WaveformDisplay.Graphics.Interfaces;

namespace ZenteRix.Plugins.WaveformDisplay.Graphics
{
    [ExcludeFromCodeCoverage]
    internal sealed class GraphicsItemFactory : IGraphicsItemFactory
    {
        /// <summary>
        /// Shared by every item this factory creates and handed to each constructor as-is.
        /// </summary>
        private readonly ILogger logger;

        public GraphicsItemFactory(ILogger logger)
        {
            this.logger = logger;
        }

        public IBackground CreateBackground(IWaveformScene scene, IGraphicsContext context)
            => new Background(logger, scene, context);

        public IBorder CreateBorder(IWaveformScene scene, IGraphicsContext context)
            => new Border(logger, scene, context);

        public ICursorLines CreateCursorLines(IWaveformScene scene, IGraphicsContext context)
            => new CursorLines(logger, scene, context);

        public ICursorText CreateCursorText(IWaveformScene scene, IGraphicsContext context)
            => new CursorText(logger, scene, context);

        public IEvents CreateEvents(IWaveformScene scene, IGraphicsContext context)
            => new Events(logger, scene, context);

        public IGradientCursor CreateGradientCursor(IWaveformScene scene, IGraphicsContext context, ICursorLines cursorLines)
            => new GradientCursor(logger, scene, context, cursorLines);

        /// <summary>
        /// The grid alone also gets a new GridDrawingHelper bound to the same context, so the
        /// helper reads the same axis and timebase data as the grid it serves.
        /// </summary>
        public IGrid CreateGrid(IWaveformScene scene, IGraphicsContext context, IYScales yScales, ITimebase timebase)
            => new Grid(logger, scene, context, yScales, timebase, new GridDrawingHelper(context));

        public ILivePausedText CreateLivePausedText(IWaveformScene scene, IGraphicsContext context)
            => new LivePausedText(logger, scene, context);

        public IParameters CreateParameters(IWaveformScene scene, IGraphicsContext context)
            => new Parameters(logger, scene, context);

        public IReferenceCursor CreateReferenceCursor(IWaveformScene scene, IGraphicsContext context, ICursorLines cursorLines)
            => new ReferenceCursor(logger, scene, context, cursorLines);

        public ITextLayer CreateTextLayer(IWaveformScene scene, IGraphicsContext context)
            => new TextLayer(logger, scene, context);

        public ITimebase CreateTimebase(IWaveformScene scene, IGraphicsContext context)
            => new Timebase(logger, scene, context);

        public IYScales CreateYScales(IWaveformScene scene, IGraphicsContext context, IParameters parameters)
            => new YScales(logger, scene, context, parameters);

        public IZoomBox CreateZoomBox(IWaveformScene scene, IGraphicsContext context)
            => new ZoomBox(logger, scene, context);
    }
}
