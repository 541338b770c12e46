/*
 * Paints the waveform display's backdrop. It clears to white in print mode, or to the context's
 * background color otherwise, and then draws an optional image at a pixel offset.
 * SetBackgroundImage stores the show flag and offsets before it tries a load. If the load fails,
 * it turns the image off and reports the error through the logger and signal bus helper. OnUpdate
 * always asks for invalidation, so the backdrop is repainted on every update.
 */
using ZenteRix.Api.Core;
using ZenteRix.Api.Data.Events;
using ZenteRix.Api.Data.Events.EventPriorities;
using ZenteRix.Graphics.Api;
using ZenteRix.Graphics.Api.Extensions;
using ZenteRix.Graphics.Api.Interfaces;
using ZenteRix.Plugins.WaveformDisplay.Graphics.Interfaces;
using ZenteRix.Plugins.WaveformDisplay.Properties;
using ILogger = ZenteRix.Api.Core.Diagnostics.ILogger;

namespace ZenteRix.Plugins.WaveformDisplay.Graphics
{
    internal sealed class Background : WaveformGraphicsItemBase, IBackground
    {
        /// <summary>
        /// Created once in the constructor and reloaded in place by each SetBackgroundImage call,
        /// so it may still hold an earlier image.
        /// </summary>
        private readonly IGraphicsImage backgroundImage;
        private int backgroundImageOffsetLeft;
        private int backgroundImageOffsetTop;
        private bool showBackgroundImage;

        public Background(ILogger logger, IWaveformScene scene, IGraphicsContext context)
            : base(logger, scene, context)
        {
            backgroundImage = Context.GraphicsFactory.CreateImage();
        }

        public void SetBackgroundImage(string imageFilePath, bool showImage, int offsetLeft, int offsetTop, ILogger logger, ZenteRix.Api.Core.Signals.ISignalBus signalBus)
        {
            // These are stored before the early return, so hiding the image or moving it takes
            // effect even when no path is supplied.
            showBackgroundImage = showImage;
            backgroundImageOffsetLeft = offsetLeft;
            backgroundImageOffsetTop = offsetTop;

            // No load happens here. If showImage is true but the path is empty, the flag stays
            // true and whatever the image object last loaded is drawn.
            if (!showImage || string.IsNullOrEmpty(imageFilePath))
            {
                return;
            }

            string loadErrorMessage;
            if (backgroundImage.Load(imageFilePath, out loadErrorMessage) != ImageLoadErrorCode.Ok)
            {
                // A failed load clears the flag, so OnDrawGraphics skips the image until a later
                // call loads one.
                showBackgroundImage = false;
                Plugins.Controls.Helpers.LogAndStatusBarHelper.LogMessageAndUpdateStatusBar(logger, signalBus, Resources.StatusBarMessageUnableToLoadBackgroundImage,
                    "Waveform Display: Unable to load background image, path: " + imageFilePath + ", error was: " + loadErrorMessage, true);
            }
        }

        protected override void OnDrawGraphics(IGraphics graphics)
        {
            // Print mode ignores the configured background color.
            if (Context.IsInPrintMode)
            {
                graphics.Clear(AtlasColors.White);
            }
            else
            {
                graphics.Clear(Context.BackgroundColor);
            }

            // The clear above runs first, so an invalid display area still gets its background
            // color.
            if (!Context.IsDisplayAreaValid)
            {
                return;
            }

            if (showBackgroundImage && backgroundImage != null)
            {
                // The image is placed at the stored left and top offsets, not fitted to the trace
                // area.
                graphics.Draw(backgroundImage, backgroundImageOffsetLeft, backgroundImageOffsetTop);
            }
        }

        protected override RenderType OnUpdate(IGraphicsMeasurement measurement)
        {
            return RenderType.RequireInvalidate;
        }
    }
}
