/*
 * Creates each graphics item of a waveform scene, each bound to the owning scene and the shared
 * graphics context. Some creators take items made earlier. The gradient and reference cursors need
 * the cursor lines, the grid needs the y scales and timebase, and the y scales need the
 * parameters. A caller therefore has to create those items first.
 */
namespace ZenteRix.Plugins.WaveformDisplay.Graphics.Interfaces
{
    internal interface IGraphicsItemFactory
    {
        IBackground CreateBackground(IWaveformScene scene, IGraphicsContext context);

        /// <summary>
        /// Create an instance of IBorder
        /// </summary>
        /// <param name="scene">The owning scene</param>
        /// <param name="context">The graphics context</param>
        /// <returns>The IBorder instance</returns>
        IBorder CreateBorder(IWaveformScene scene, IGraphicsContext context);

        ICursorLines CreateCursorLines(IWaveformScene scene, IGraphicsContext context);

        ICursorText CreateCursorText(IWaveformScene scene, IGraphicsContext context);

        IEvents CreateEvents(IWaveformScene scene, IGraphicsContext context);

        IGradientCursor CreateGradientCursor(IWaveformScene scene, IGraphicsContext context, ICursorLines cursorLines);

        /// <summary>
        /// This needs both IYScales and ITimebase, so CreateParameters, then CreateYScales, and
        /// also CreateTimebase, must come before it.
        /// </summary>
        IGrid CreateGrid(IWaveformScene scene, IGraphicsContext context, IYScales yScales, ITimebase timebase);

        ILivePausedText CreateLivePausedText(IWaveformScene scene, IGraphicsContext context);

        IParameters CreateParameters(IWaveformScene scene, IGraphicsContext context);

        IReferenceCursor CreateReferenceCursor(IWaveformScene scene, IGraphicsContext context, ICursorLines cursorLines);

        ITextLayer CreateTextLayer(IWaveformScene scene, IGraphicsContext context);

        ITimebase CreateTimebase(IWaveformScene scene, IGraphicsContext context);

        IYScales CreateYScales(IWaveformScene scene, IGraphicsContext context, IParameters parameters);

        IZoomBox CreateZoomBox(IWaveformScene scene, IGraphicsContext context);
    }
}
