/*
 * Keeps one Parameter trace object for each boxed parameter in the current timebase data and draws
 * them in an order that can bring selected traces to the front. In the border pass, OnUpdateBorder
 * first creates or reinitialises the Parameter list. It then recomputes the distribution handle
 * extents from the selected traces and settles the draw order before passing the border to each
 * trace. OnUpdate then updates each trace in draw order and lays out the handles, and
 * OnDrawGraphics paints the visible traces and then the handles. Parameter objects are reused by
 * position from one pass to the next, and all of them share one LimitsOffsets instance.
 */
using System.Collections.Generic;
using System.Linq;
using ZenteRix.Api.Core;
using ZenteRix.Api.Core.Diagnostics;
using ZenteRix.Graphics.Api;
using ZenteRix.Graphics.Api.Geometry;
using ZenteRix.Graphics.Api.Interfaces;
using ZenteRix.Plugins.WaveformDisplay.Graphics.Interfaces;
using ZenteRix.Plugins.WaveformDisplay.Models.DisplayCache.Models;
using ZenteRix.Plugins.WaveformDisplay.Models.ParameterPropertyCache;
using ZenteRix.Plugins.Controls.CommonDisplayProperties;

namespace ZenteRix.Plugins.WaveformDisplay.Graphics
{
    internal sealed class Parameters : WaveformGraphicsItemBase, IParameters
    {
        private readonly IParameterDistributionHandles distributionHandles;
        /// <summary>
        /// Holds the same objects as parameters, possibly reordered; DetermineDrawOrder rebuilds it
        /// on every border pass.
        /// </summary>
        private readonly IList<IParameter> drawOrder = new List<IParameter>();
        /// <summary>
        /// Passed to every Parameter created here. OnUpdate advances its critical and warning line
        /// start offsets once per update by the number of intervals the x axis moved.
        /// </summary>
        private readonly ILimitsOffsets limitsOffsets = new LimitsOffsets();
        private readonly List<Parameter> parameters = new List<Parameter>();

        public HighlightMode HighlightMode { get; set; }
        public IReadOnlyList<IParameter> ParametersList { get { return this.parameters; } }
        public PluginDisplayPropertyOptions.ParameterZOrder ParameterZOrder { get; set; }
        public double ScaleFactorForSelectedParameters { get; set; }
        public byte TraceAlphaForNonSelectedParameters { get; set; }
        public byte TraceAlphaForSelectedParameters { get; set; }

        public Parameters(ILogger logger,IWaveformScene scene,IGraphicsContext context)
            : base(logger,scene,context)
        {
            this.distributionHandles = new ParameterDistributionHandles( context.InteractionItemPool );
        }
        
        public void RegisterTraces(ITraceFinderConfiguration finder)
        {
            // Only traces that exist at the time of the call are registered; traces created in a
            // later border pass are not registered until this is called again.
            this.parameters.ForEach( p => p.RegisterTrace( finder ) );
        }

        protected override void OnDrawGraphics(IGraphics graphics)
        {
            if (!Context.IsDisplayAreaValid)
            {
                return;
            }

            // Hidden traces are skipped only here. OnUpdate still updates them, and they still
            // count toward the handle extents while they are selected.
            foreach ( IParameter parameter in this.drawOrder.Where( parameter => !parameter.Properties.IsHidden ) )
            {
                parameter.Draw(graphics);
            }

            // The handles are drawn after every trace so that they sit on top, in the foreground
            // colour.
            this.distributionHandles.Draw(graphics, Context.ForegroundColor);
        }

        protected override RenderType OnUpdate(IGraphicsMeasurement measurement)
        {
            if (Context.TimebaseData?.BoxedParameterData == null)
            {
                return RenderType.None;
            }

            var timebaseData = Context.TimebaseData;
            // The offsets are advanced before the traces update, so each trace reads the new
            // offsets.
            this.limitsOffsets.UpdateCriticalWarningLineStartOffsets(timebaseData.XAxisMovedByIntervalCount);

            IBorderExtents borders = Context.Border;
            foreach (IParameter parameter in this.drawOrder)
            {
                parameter.Update(measurement, borders);
            }

            // The handles are laid out from the extents gathered in the last border pass.
            this.distributionHandles.Update(Context.Border);
            return RenderType.GraphicsLayerRender;
        }

        protected override void OnUpdateBorder(IGraphicsMeasurement measurement, IBorderConfiguration border, bool firstPass)
        {
            if (Context.TimebaseData?.BoxedParameterData != null)
            {
                var timebaseData = Context.TimebaseData;
                // The order matters. Traces must be initialised before the handle extents read
                // their properties, and DetermineDrawOrder checks distributionHandles.IsValid, so
                // the handles are updated before the order is set.
                this.CreateOrUpdateParameters(timebaseData);
                this.UpdateDistributionHandles();
                this.DetermineDrawOrder();

                foreach ( Parameter parameter in this.parameters )
                {
                    parameter.UpdateBorder( border, firstPass );
                }
            }
        }

        private void CreateOrUpdateParameters(IDisplayedAxisAndParameterData timebaseData)
        {
            var anyParametersSelected = false;
            var boxedLoop = new List<Models.DisplayCache.Models.IParameterBoxedDataForDisplay>();
            // With Front, the boxed data is walked from last to first, so the list is built in
            // reverse. Drawing follows list order, so the first boxed item is then drawn last, on
            // top.
            if (this.ParameterZOrder == PluginDisplayPropertyOptions.ParameterZOrder.Front)
            {
                for (int i = timebaseData.BoxedEventsLastItemIndex; i >= 0; i--)
                {
                    Models.DisplayCache.Models.IParameterBoxedDataForDisplay boxedParameterData = timebaseData.BoxedParameterData[i];
                    // A boxed entry without properties ends the whole method here, before any
                    // trace is initialised, so the traces keep their state from the previous pass.
                    if (boxedParameterData.ParameterProperties == null)
                        return;

                    anyParametersSelected |= boxedParameterData.ParameterProperties.IsSelected;
                    boxedLoop.Add(boxedParameterData);
                }
            }
            else
            {
                for (int i = 0; i <= timebaseData.BoxedEventsLastItemIndex; i++)
                {
                    Models.DisplayCache.Models.IParameterBoxedDataForDisplay boxedParameterData = timebaseData.BoxedParameterData[i];
                    if (boxedParameterData.ParameterProperties == null)
                        return;

                    anyParametersSelected |= boxedParameterData.ParameterProperties.IsSelected;
                    boxedLoop.Add(boxedParameterData);
                }
            }

            // Surplus traces are cut from the end, so the list is never longer than the boxed data
            // and the loop below only ever has to append.
            if (this.parameters.Count > boxedLoop.Count)
            {
                int remainder = this.parameters.Count - boxedLoop.Count;
                this.parameters.RemoveRange( boxedLoop.Count, remainder );
            }

            for (int index = 0; index < boxedLoop.Count; ++index)
            {
                Models.DisplayCache.Models.IParameterBoxedDataForDisplay boxedParameterData = boxedLoop[index];
                if (boxedParameterData.ParameterProperties == null)
                    return;

                Parameter parameter;
                // The list is at most boxedLoop.Count long and index rises by one each time, so
                // index equals Count exactly when a new trace has to be appended in place.
                if ( index == this.parameters.Count )
                {
                    parameter = new Parameter( this.limitsOffsets );
                    this.parameters.Add( parameter );
                }
                else
                {
                    parameter = this.parameters[index];
                }
                
                // With no trace selected, every trace is opaque and unscaled. Example: with 2 of 5
                // traces selected, those 2 take the selected alpha and scale factor, and the other
                // 3 take the non-selected alpha with scale 1.
                byte alpha = 255;
                double scaleFactor = 1;
                if (anyParametersSelected)
                {
                    if (boxedParameterData.ParameterProperties.IsSelected)
                    {
                        alpha = this.TraceAlphaForSelectedParameters;
                        scaleFactor = this.ScaleFactorForSelectedParameters;
                    }
                    else
                    {
                        alpha = this.TraceAlphaForNonSelectedParameters;
                    }
                }

                parameter.Init(boxedParameterData, timebaseData, Context.ZoomOffset, Context.ZoomSize, alpha, scaleFactor, this.Scene.IsInPrintMode);
            }
        }

        private void DetermineDrawOrder()
        {
            this.drawOrder.Clear();
            // Selected traces are moved to the end so they draw over the rest, but only when
            // highlighting is on and at least one trace is selected, because IsValid becomes true
            // only through UpdateExtents on a selected trace. Each group keeps its relative order.
            if (this.HighlightMode != HighlightMode.None && this.distributionHandles.IsValid)
            {
                foreach (Parameter parameter in this.parameters)
                {
                    if (!parameter.Properties.IsSelected)
                    {
                        this.drawOrder.Add( parameter );
                    }
                }

                foreach (Parameter parameter in this.parameters)
                {
                    if (parameter.Properties.IsSelected)
                    {
                        this.drawOrder.Add( parameter );
                    }
                }
            }
            else
            {
                foreach ( Parameter parameter in this.parameters )
                {
                    this.drawOrder.Add( parameter );
                }
            }
        }

        private void UpdateDistributionHandles()
        {
            // The extents are emptied and then widened over the selected traces; with none
            // selected the handles stay invalid and Update builds nothing.
            this.distributionHandles.Reset();
            foreach (Parameter parameter in this.parameters)
            {
                IParameterTraceProperties parameterTraceProperties = parameter.Properties;
                if (parameterTraceProperties.IsSelected)
                {
                    this.distributionHandles.UpdateExtents( parameterTraceProperties.DistributionMinimum, parameterTraceProperties.DistributionMaximum );
                }
            }
        }
    }
}
