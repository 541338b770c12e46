/*
 * Renders warning and critical limit lines for every scatterplot display set it has been given.
 * Each display set gets a ScatterplotLimits entry keyed by its identifier. Colour changes on those
 * entries, like border updates, request a graphics refresh. Each update rebuilds the cached line
 * list from all entries, using the first parameter controller for vertical lines and the second
 * for horizontal ones. The draw pass then paints that cache with each line's own style, width and
 * colour.
 */
using System.Collections.Concurrent;
using ZenteRix.Api.Core;
using ZenteRix.Api.Core.Diagnostics;
using ZenteRix.Api.Data.Parameters;
using ZenteRix.Graphics.Api;
using ZenteRix.Graphics.Api.Interfaces;
using ZenteRix.Plugins.Scatterplot.Graphics;
using ZenteRix.Plugins.Scatterplot.Interfaces;
using ZenteRix.Plugins.Scatterplot.Interfaces.Scatterplot;

namespace ZenteRix.Plugins.Scatterplot.Scatterplot.Limits
{
    public class ScatterplotLimitsRenderer : ScatterplotGraphicsItemBase, IScatterplotLimitsRenderer
    {
        private readonly IDisplayBorder border;
        /// <summary>
        /// Refilled on every OnUpdate and only read by OnDrawGraphics.
        /// </summary>
        private readonly IList<DrawingLimit> drawingCache;
        private readonly ConcurrentDictionary<Guid, IScatterplotLimits> limits;

        private readonly IZoomController zoomController;

        public ScatterplotLimitsRenderer(ILogger logger, IScatterplotScene scene, IDisplayBorder border,
                                         IZoomController zoomController) : base(logger, scene)
        {
            this.border = border;
            this.zoomController = zoomController;

            limits = new ConcurrentDictionary<Guid, IScatterplotLimits>();
            drawingCache = new List<DrawingLimit>();
        }

        /// <summary>
        /// Adding an identifier that already exists is logged as an error, and the earlier entry is
        /// kept.
        /// </summary>
        public void AddDisplaySet(IScatterplotDisplaySet parameterDisplaySet)
        {
            var scatterplotLimits = new ScatterplotLimits(parameterDisplaySet);

            if (limits.TryAdd(parameterDisplaySet.InstanceIdentifier, scatterplotLimits))
            {
                scatterplotLimits.ColorChanged += OnColorChanged;
            }
            else
            {
                Logger.Error("Failed to add limits for parameter set " + parameterDisplaySet.InstanceIdentifier);
            }
        }

        /// <summary>
        /// Refreshes only when the identifier is known. The lines are recomputed in the next
        /// update, not here.
        /// </summary>
        public void ApplyDisplayLimit(Guid instanceIdentifier)
        {
            if (limits.TryGetValue(instanceIdentifier, out var scatterplotLimits))
            {
                RefreshGraphics();
            }
        }

        /// <summary>
        /// Unsubscribing stops the removed entry's colour changes from refreshing this renderer. An
        /// unknown identifier is logged.
        /// </summary>
        public void RemoveDisplaySet(Guid instanceIdentifier)
        {
            if (limits.TryRemove(instanceIdentifier, out var scatterplotLimits))
            {
                scatterplotLimits.ColorChanged -= OnColorChanged;
            }
            else
            {
                Logger.Error("Failed to remove limits for parameter set " + instanceIdentifier);
            }
        }

        protected override void OnDisposeManagedResources()
        {
            border.Updated -= OnBorderUpdated;

            foreach (var limit in limits.Values)
            {
                limit.ColorChanged -= OnColorChanged;
            }
        }

        protected override void OnDrawGraphics(IGraphics graphics)
        {
            if (!Enabled)
                return;

            foreach (var drawingLimit in drawingCache)
            {
                graphics.DrawLine(drawingLimit.X1, drawingLimit.Y1, drawingLimit.X2, drawingLimit.Y2,
                                  drawingLimit.LineStyle, drawingLimit.LineWidth, drawingLimit.Color);
            }
        }

        protected override void OnInitialize()
        {
            border.Updated += OnBorderUpdated;
        }

        protected override RenderType OnUpdate(IGraphics graphics, IGraphicsConversions conversions)
        {
            if (!Enabled)
                return RenderType.None;

            // The cache is rebuilt from the current entries each time, so removed display sets
            // drop out on the next update.
            drawingCache.Clear();
            foreach (var monitor in limits.Values)
            {
                BuildLimitsFor(monitor, conversions);
            }

            return RenderType.RenderGraphics;
        }

        private void BuildLimitsFor(IScatterplotLimits scatterplotLimits,
                                    IGraphicsConversions conversions)
        {
            var parameterDisplaySet = scatterplotLimits.ParameterDisplaySet;

            // Display sets that are not configured for a scatterplot produce no lines.
            if (!parameterDisplaySet.HasParametersCorrectlyConfiguredForScatterplot())
            {
                return;
            }

            var atlasColor = scatterplotLimits.Color;

            // Critical lines are added before warning lines, so warning lines are drawn after
            // them.
            GenerateLimitLines(conversions, parameterDisplaySet, LimitType.Critical, atlasColor);
            GenerateLimitLines(conversions, parameterDisplaySet, LimitType.Warning, atlasColor);
        }

        /// <summary>
        /// Both the show flag and the range check must pass. Limit types other than Warning and
        /// Critical are never shown.
        /// </summary>
        private static bool CanShowLimit(LimitType limitType, IParameterControllerProperties parameterController)
        {
            switch (limitType)
            {
                case LimitType.Warning:
                    return parameterController.ShowWarningLimits && LimitsWithinDisplayRange(parameterController.DisplayMinimum, parameterController.DisplayMaximum, parameterController.WarningMinimum, parameterController.WarningMaximum);

                case LimitType.Critical:
                    return parameterController.ShowCriticalLimits && LimitsWithinDisplayRange(parameterController.DisplayMinimum, parameterController.DisplayMaximum, parameterController.CriticalMinimum, parameterController.CriticalMaximum);
            }

            return false;
        }

        private void GenerateLimitLines(IGraphicsConversions conversions, IScatterplotDisplaySet parameterDisplaySet, LimitType limitType, AtlasColor color)
        {
            // Index 0 gives vertical lines at X limits and index 1 gives horizontal lines at Y
            // limits, so the set needs at least two controllers.
            var parameterController = parameterDisplaySet.ParameterControllers[0];

            if (CanShowLimit(limitType, parameterController))
            {
                foreach (var drawingLimit in DrawingLimitHelper.GetVerticalDrawingLimits(conversions, parameterController, zoomController, border, limitType, color))
                {
                    drawingCache.Add(drawingLimit);
                }
            }

            parameterController = parameterDisplaySet.ParameterControllers[1];

            if (CanShowLimit(limitType, parameterController))
            {
                foreach (var drawingLimit in DrawingLimitHelper.GetHorizontalDrawingLimits(conversions, parameterController, zoomController, border, limitType, color))
                {
                    drawingCache.Add(drawingLimit);
                }
            }
        }

        /// <summary>
        /// True when either end of the limit pair lies within its side of the display range. A pair
        /// is dropped only when the minimum is below DisplayMinimum and the maximum is above
        /// DisplayMaximum. Example: display 0 to 100 with limits -10 to 150 is dropped, while -10
        /// to 90 is kept.
        /// </summary>
        private static bool LimitsWithinDisplayRange(double displayMin, double displayMax, double inputMin, double inputMax)
        {
            return displayMin <= inputMin || displayMax >= inputMax;
        }

        private void OnBorderUpdated(object? sender, EventArgs eventArgs)
        {
            RefreshGraphics();
        }

        private void OnColorChanged(object? sender, EventArgs e)
        {
            RefreshGraphics();
        }
    }
}
