/*
 * Draws each scatterplot of a display model as coloured lines and symbols, and keeps axis ranges
 * and colours in step with data, border and timeline events. AddScatterplotDisplaySet builds
 * render details through the factory and stores them in both the display model and a local
 * dictionary keyed by identifier; RemoveDisplaySet undoes this. Each update first refreshes the
 * scatterplots from their data sets, in parallel when there are several. It then sizes two reused
 * lists and has each drawable scatterplot append to them, and OnDrawGraphics draws those lists.
 * Border and timeline handlers are attached in OnInitialize, so events arriving before it are
 * missed; OnDisposeManagedResources detaches them.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using ZenteRix.Api.Core.Diagnostics;
using ZenteRix.Api.Data.Parameters;
using ZenteRix.Api.Data.Request;
using ZenteRix.Api.Data.Sessions;
using ZenteRix.Api.Model;
using ZenteRix.Api.Presentation;
using ZenteRix.Graphics.Api;
using ZenteRix.Graphics.Api.Extensions;
using ZenteRix.Graphics.Api.Geometry;
using ZenteRix.Graphics.Api.Interfaces;
using ZenteRix.Plugins.Scatterplot.Graphics;
using ZenteRix.Plugins.Scatterplot.Interfaces;
using ZenteRix.Plugins.Scatterplot.Interfaces.Scatterplot;
using ZenteRix.Plugins.Scatterplot.Scatterplot.Data;
using ZenteRix.Plugins.Scatterplot.Timeline;
using static System.Threading.Tasks.Parallel;
using PointChangedEventArgs = ZenteRix.Plugins.Scatterplot.Timeline.PointChangedEventArgs;

namespace ZenteRix.Plugins.Scatterplot.Scatterplot.Plot
{
    public sealed class ScatterplotRenderer: ScatterplotGraphicsItemBase, IScatterplotRenderer
    {
        /// <summary>
        /// Cross size in pixels before DPI scaling; OnReset turns it into a GraphicsSize.
        /// </summary>
        private const int CrossSizePixels = 2;
        /// <summary>
        /// Headroom used when a list is reallocated: 1000 items give a new capacity of 1100.
        /// </summary>
        private const double GraphicsCapacityOverhead = 1.1;
        private const int LargePointCrossSizePixels = 1;
        /// <summary>
        /// Largest capacity an existing list may keep, relative to the needed count: for 1000
        /// items, a capacity above 1300 is replaced.
        /// </summary>
        private const double MaximumGraphicsCapacity = 1.3;

        private readonly IAutoscaleAssistant autoscaleAssistant;
        private readonly IDisplayBorder border;
        private readonly IColorBarProvider colorBarProvider;
        private readonly IScatterplotDataSetController dataSetController;
        private readonly IScatterplotDisplayModel displayModel;
        private readonly IGraphicsFactory graphicsFactory;
        private readonly IScatterplotRenderDetailsFactory renderDetailsFactory;
        /// <summary>
        /// Keyed by each scatterplot's Identifier; OnReset, OnResetCaches and the counting and
        /// generating steps of OnUpdate iterate this dictionary rather than
        /// displayModel.Scatterplots.
        /// </summary>
        private readonly ConcurrentDictionary<Guid, IScatterplotRenderDetails> scatterplotRenderDetails = new ConcurrentDictionary<Guid, IScatterplotRenderDetails>();
        private readonly ISessionTimelineViewProvider timelineViewProvider;

        /// <summary>
        /// DPI-adjusted sizes set in OnReset; a scatterplot added before the first reset receives
        /// their default values until UpdateSizes runs.
        /// </summary>
        private GraphicsSize crossSize;
        private GraphicsSize largePointCrossSize;
        /// <summary>
        /// Buffers filled in OnUpdate and read in OnDrawGraphics; null before the first update and
        /// after OnResetCaches.
        /// </summary>
        private List<ColoredEntity<GraphicsLine>> linesToRender;
        private ScatterplotDrawStyle primaryDrawStyle;
        /// <summary>
        /// Point the reference cursor stays at; it is recaptured from the timeline whenever the
        /// cursor is toggled.
        /// </summary>
        private double referenceCursorDataPoint;
        private bool referenceCursorEnabled;
        private List<ColoredEntity<GraphicsPoint>> symbolsToRender;

        public ScatterplotRenderer(ILogger logger, IScatterplotScene scene, IDisplayBorder border,
            IColorBarProvider colorBarProvider, IScatterplotDisplayModel displayModel,
            // Args which are normally meant to be injected below this point
            IScatterplotDataSetController dataSetController, IAutoscaleAssistant autoscaleAssistant,
            IScatterplotRenderDetailsFactory renderDetailsFactory, ISessionTimelineViewProvider timelineViewProvider, IGraphicsFactory graphicsFactory)
            : base(logger, scene)
        {
            this.border = border;
            this.colorBarProvider = colorBarProvider;
            this.displayModel = displayModel;
            this.dataSetController = dataSetController;
            this.autoscaleAssistant = autoscaleAssistant;
            this.renderDetailsFactory = renderDetailsFactory;
            this.timelineViewProvider = timelineViewProvider;

            this.graphicsFactory = graphicsFactory;

            this.dataSetController.ScatterplotDataSetUpdated += HandleScatterplotDataSetUpdated;

            primaryDrawStyle = ScatterplotDrawStyle.Cross;
        }

        public bool ApplyPrimaryDrawToSelectedOnly { get; set; }
        public ICompositeSessionContainerController CompositeSessionContainerController { get; private set; }

        public ScatterplotDrawStyle PrimaryDrawStyle
        {
            get => primaryDrawStyle;
            // Assigning the current value does nothing; any other value is pushed to every
            // scatterplot already in the model, followed by a redraw.
            set
            {
                if (primaryDrawStyle == value)
                {
                    return;
                }
                primaryDrawStyle = value;
                foreach (var scatterplot in displayModel.Scatterplots)
                {
                    scatterplot.DrawStyle = primaryDrawStyle;
                }
                RefreshGraphics();
            }
        }

        public double ReferenceCursorDataPoint
        {
            get => referenceCursorDataPoint;
            set
            {
                // Exact double comparison, so even a tiny change redraws.
                if (referenceCursorDataPoint.Equals(value))
                {
                    return;
                }
                referenceCursorDataPoint = value;
                RefreshGraphics();
            }
        }

        public bool ReferenceCursorEnabled
        {
            get => referenceCursorEnabled;
            set
            {
                if (referenceCursorEnabled == value)
                {
                    return;
                }
                // Toggling either way recaptures the cursor at the current timeline point, so
                // re-enabling does not restore the earlier position.
                var timelineView = timelineViewProvider.CurrentTimelineView;
                referenceCursorEnabled = value;
                referenceCursorDataPoint = timelineView.Point;
                RefreshGraphics();
            }
        }

        /// <summary>
        /// Steps run in order: subscribe to events, add the scatterplot to the model, then add its
        /// colour bar. If the colour bar cannot be added, the method logs and returns before the
        /// draw style is set and before the scatterplotRenderDetails entry, which OnUpdate draws
        /// from, is created.
        /// </summary>
        public void AddScatterplotDisplaySet(IScatterplotDisplaySet scatterplotDisplaySet, string colorBarName)
        {
            // Sizes are the current DPI-adjusted values, later refreshed by OnReset through
            // UpdateSizes.
            var scatterplot = renderDetailsFactory.Create(Logger, border, scatterplotDisplaySet, displayModel, graphicsFactory, crossSize, largePointCrossSize, Scene.IsInPrintMode, Scene.GraphicsRenderer.IsRenderingWithDirectX);
            scatterplot.Visible = !scatterplotDisplaySet.HideTrace;

            SubscribeToEventsOn(scatterplot.DisplaySet);

            displayModel.AddScatterplot(scatterplot);

            var colorBar = colorBarProvider.GetColorBarModel(colorBarName);
            var colorBarViewModel = colorBarProvider.CreateColorBarViewModel(colorBar);
            // TryAdd returns false when a colour bar is already stored under this identifier.
            if (!displayModel.ColorBars.TryAdd(scatterplot.Identifier, colorBarViewModel))
            {
                Logger.Error("Failed to add color bar for parameter set " + scatterplot.Identifier);
                return;
            }

            scatterplot.DrawStyle = primaryDrawStyle;

            if (!scatterplotRenderDetails.TryAdd(scatterplot.Identifier, scatterplot))
            {
                Logger.Error("Failed to add scatterplot to the scatterplot display");
            }
        }

        public void Autoscale()
        {
            // Only sets that pass the scatterplot configuration check take part. The query is lazy
            // and is enumerated twice, here and in UpdateDisplaySetLimits.
            var validParameterSets = displayModel.Scatterplots.Select(x => x.DisplaySet).Where
                (ScatterplotParameterDisplaySetControllerExtensions.HasParametersCorrectlyConfiguredForScatterplot);

            // Extremes are merged per unit, so parameters with the same unit end with the same
            // range: x axes in one unit autoscaled to 0..10 and 5..20 both become 0..20.
            var xDisplayMinimumsByUnit = new ConcurrentDictionary<string, double>();
            var xDisplayMaximumsByUnit = new ConcurrentDictionary<string, double>();
            var yDisplayMinimumsByUnit = new ConcurrentDictionary<string, double>();
            var yDisplayMaximumsByUnit = new ConcurrentDictionary<string, double>();

            foreach (var parameterDisplaySet in validParameterSets)
            {
                // The finally block unlocks the result whenever one was returned, including after
                // continue or an exception.
                var result = parameterDisplaySet.GetDataResultLocked();
                try
                {
                    if (result?.Results == null || result.Results.Count == 0)
                    {
                        continue;
                    }

                    // Controller and result index 0 is the x axis and index 1 the y axis.
                    var xAxisParameterController = parameterDisplaySet.ParameterControllers[0];
                    autoscaleAssistant.AutoscaleParameter(xAxisParameterController, result.Results[0]);
                    RefreshDisplaySetLimits(xAxisParameterController, xDisplayMinimumsByUnit, xDisplayMaximumsByUnit);

                    // With a single result the y axis is not autoscaled and adds no y limits, but
                    // UpdateDisplaySetLimits can still apply y limits from other sets with the
                    // same unit.
                    if (result.Results.Count > 1)
                    {
                        var yAxisParameterController = parameterDisplaySet.ParameterControllers[1];
                        autoscaleAssistant.AutoscaleParameter(yAxisParameterController, result.Results[1]);
                        RefreshDisplaySetLimits(yAxisParameterController, yDisplayMinimumsByUnit, yDisplayMaximumsByUnit);
                    }
                }
                finally
                {
                    result?.Unlock();
                }
            }

            // Applied only after every set is autoscaled, so each set receives the combined
            // extremes.
            UpdateDisplaySetLimits(validParameterSets, xDisplayMinimumsByUnit, xDisplayMaximumsByUnit, yDisplayMinimumsByUnit, yDisplayMaximumsByUnit);
        }

        /// <summary>
        /// Handlers are detached only when the model returns the scatterplot. A missing colour bar
        /// logs a warning and returns before the render details entry is removed.
        /// </summary>
        public void RemoveDisplaySet(Guid instanceIdentifier)
        {
            var scatterplot = displayModel.RemoveScatterplot(instanceIdentifier);
            if (scatterplot != null)
            {
                UnsubscribeFromEventsOn(scatterplot.DisplaySet);
            }

            if (!displayModel.ColorBars.TryRemove(instanceIdentifier, out _))
            {
                Logger.Warning("Failed to remove color bar for set instance: {0}", instanceIdentifier);
                return;
            }

            if (!scatterplotRenderDetails.TryRemove(instanceIdentifier, out _))
            {
                Logger.Warning("Failed to remove scatterplot instance: {0}", instanceIdentifier);
            }
        }

        /// <summary>
        /// Takes both axis controllers of every scatterplot, including sets that fail the autoscale
        /// check, and drops null controllers before resetting.
        /// </summary>
        public void ResetAutoscale(IParameterSetProvider parameterSetProvider)
        {
            var parameterDisplaySets = displayModel.Scatterplots.Select(x => x.DisplaySet);
            var parameterControllers = new List<IParameterController>();
            foreach (var controller in parameterDisplaySets)
            {
                parameterControllers.Add(controller.ParameterControllers[0]);
                parameterControllers.Add(controller.ParameterControllers[1]);
            }
            autoscaleAssistant.ResetAutoscaleOn(parameterControllers.Where(x => x != null), parameterSetProvider);
        }

        public void SetCompositeSessionContainerController(ICompositeSessionContainerController compositeSessionContainerController)
        {
            CompositeSessionContainerController = compositeSessionContainerController;
        }

        /// <summary>
        /// Detaches the handlers attached in the constructor and OnInitialize; per-display-set
        /// handlers are removed only in RemoveDisplaySet.
        /// </summary>
        protected override void OnDisposeManagedResources()
        {
            dataSetController.ScatterplotDataSetUpdated -= HandleScatterplotDataSetUpdated;
            border.Updated -= OnBorderUpdated;
            timelineViewProvider.RangeChanged -= HandleRangeChanged;
            timelineViewProvider.PointChanged -= HandlePointChanged;
        }

        /// <summary>
        /// Lines are drawn before symbols. Small points use the plain entity overload, while
        /// crosses and large points pass their symbol type.
        /// </summary>
        protected override void OnDrawGraphics(IGraphics graphics)
        {
            // Only the lines list is checked; OnUpdate assigns both lists together and
            // OnResetCaches nulls both.
            if (!Enabled || linesToRender == null)
            {
                return;
            }

            graphics.Draw(linesToRender);

            var symbolType = SymbolType.Cross;
            // Any style other than SmallPoint and LargePoint, including Cross, keeps the cross
            // symbol.
            switch (primaryDrawStyle)
            {
                case ScatterplotDrawStyle.SmallPoint:
                    symbolType = SymbolType.Point;
                    break;

                case ScatterplotDrawStyle.LargePoint:
                    symbolType = SymbolType.LargePoint;
                    break;
            }

            foreach (var entity in symbolsToRender)
            {
                if (symbolType == SymbolType.Point)
                {
                    graphics.Draw(entity);
                }
                else
                {
                    graphics.Draw(symbolType, entity);
                }
            }
        }

        /// <summary>
        /// Enabled becomes true only here, so OnUpdate, OnDrawGraphics and data-set updates do
        /// nothing before initialization.
        /// </summary>
        protected override void OnInitialize()
        {
            border.Updated += OnBorderUpdated;
            timelineViewProvider.RangeChanged += HandleRangeChanged;
            timelineViewProvider.PointChanged += HandlePointChanged;
            Enabled = true;
        }

        /// <summary>
        /// Recomputes the DPI-adjusted sizes and pushes them to each render details object so the
        /// next graphics use them.
        /// </summary>
        protected override void OnReset(IGraphicsConversions conversions)
        {
            crossSize = conversions.ClientDetails.ToPixelSizesAdjustedForDpi(CrossSizePixels);
            largePointCrossSize = conversions.ClientDetails.ToPixelSizesAdjustedForDpi(LargePointCrossSizePixels);
            foreach (var scatterplot in scatterplotRenderDetails.Values)
            {
                scatterplot.UpdateSizes(crossSize, largePointCrossSize);
            }
        }

        /// <summary>
        /// With both lists null, OnDrawGraphics draws nothing until the next OnUpdate reallocates
        /// them.
        /// </summary>
        protected override void OnResetCaches()
        {
            foreach (var scatterplot in scatterplotRenderDetails.Values)
            {
                scatterplot.ResetCaches();
            }
            linesToRender = null;
            symbolsToRender = null;
        }

        /// <summary>
        /// Work runs in three stages: refresh every scatterplot from its data, count the graphics
        /// each will produce, then let drawable ones append. Counting first lets the lists be sized
        /// once per update.
        /// </summary>
        protected override RenderType OnUpdate(IGraphics graphics, IGraphicsConversions conversions)
        {
            if (!Enabled)
            {
                return RenderType.None;
            }

            // Iterates displayModel.Scatterplots, while counting and generation below use
            // scatterplotRenderDetails.
            Update(conversions, displayModel.Scatterplots);
            var linesCount = 0;
            var symbolsCount = 0;
            foreach (var scatterplot in scatterplotRenderDetails.Values)
            {
                scatterplot.GetGraphicsCount(out var linesAdded, out var symbolsAdded);
                linesCount += linesAdded;
                symbolsCount += symbolsAdded;
            }

            // An existing list is kept and cleared only if its capacity is between the count and
            // 1.3 times the count. For 1000 lines, capacity 1100 is reused, while 900 or 1400 is
            // replaced by a new list of capacity 1100.
            if (linesToRender != null)
            {
                // This could mean we have too much capacity, so shrink it to avoid allocation when adding new graphics if 
                // the next count is much less.
                var maximumLinesCapacity = (int)(linesCount * MaximumGraphicsCapacity);
                if (linesToRender.Capacity < linesCount || linesToRender.Capacity > maximumLinesCapacity)
                {
                    // We don't have enough lines allocated to go through this update. Throw away our previous list
                    // and preallocate now.
                    linesToRender = null;
                }
                else
                {
                    linesToRender.Clear();
                }
            }
            if (linesToRender == null)
            {
                // We don't have enough available capacity in our list to update all our graphics. Pre-allocate with an
                // additional 10% capacity to avoid allocations each time we autoscale or pan the scatterplot
                var linesCapacity = (int)(linesCount * GraphicsCapacityOverhead);
                linesToRender = new List<ColoredEntity<GraphicsLine>>(linesCapacity);
            }

            // Same rule for symbols. With zero symbols the upper bound is 0, so any list with
            // capacity above zero is replaced by an empty one.
            if (symbolsToRender != null)
            {
                // This could mean we have too much capacity, so shrink it to avoid allocation when adding new graphics if 
                // the next count is much less.
                var maximumSymbolsCapacity = (int)(symbolsCount * MaximumGraphicsCapacity);
                if (symbolsToRender.Capacity < symbolsCount || symbolsToRender.Capacity > maximumSymbolsCapacity)
                {
                    // We don't have enough symbols allocated to go through this update. Throw away our previous list
                    // and preallocate now.
                    symbolsToRender = null;
                }
                else
                {
                    symbolsToRender.Clear();
                }
            }
            if (symbolsToRender == null)
            {
                // We don't have enough available capacity in our list to update all our graphics. Pre-allocate with an
                // additional 10% capacity to avoid allocations each time we autoscale or pan the scatterplot
                var symbolsCapacity = (int)(symbolsCount * GraphicsCapacityOverhead);
                symbolsToRender = new List<ColoredEntity<GraphicsPoint>>(symbolsCapacity);
            }

            // False sorts before true, so selected scatterplots are appended last and their
            // symbols are drawn after the others. Within each group, a higher DisplayIndex is
            // appended earlier.
            foreach (var scatterplot in scatterplotRenderDetails.Values.Where(scatterplot => scatterplot.IsDrawable).OrderBy(x => x.IsSelected).ThenByDescending(x => x.DisplaySet.DisplayIndex))
            {
                scatterplot.GenerateGraphics(conversions.ClientDetails, linesToRender, symbolsToRender);
            }

            // Returned whenever enabled, even if no graphics were generated.
            return RenderType.All;
        }

        /// <summary>
        /// Attached only while Update(conversions, scatterplot) works on one data set.
        /// </summary>
        private void DataSetWasReleasedUnderneathUs(object sender, EventArgs e)
        {
            // This is called while scatterplot.Update() is being run from a background thread.
        }

        private void HandlePointChanged(object sender, PointChangedEventArgs e)
        {
            if (referenceCursorEnabled)
            {
                RefreshGraphics();
            }
        }

        private void HandleRangeChanged(object sender, RangeChangedEventArgs e)
        {
            RefreshGraphics();
        }

        /// <summary>
        /// Ignored while disabled and for identifiers no longer in the model, so a removed set does
        /// not cause a redraw.
        /// </summary>
        private void HandleScatterplotDataSetUpdated(object sender, ScatterplotDataSetUpdatedEventArgs e)
        {
            if (!Enabled)
            {
                return;
            }

            if (!displayModel.TryGetScatterplot(e.InstanceIdentifier, out _))
            {
                return;
            }

            RefreshGraphics();
        }

        private void HandleScatterplotDisplaySetColorChanged(object sender, EventArgs e)
        {
            RefreshScatterplotColors();
        }

        private void HandleSyncedToCompositeSessionKey(object sender, EventArgs e)
        {
            RefreshScatterplotColors();
        }

        private void OnBorderUpdated(object sender, EventArgs eventArgs)
        {
            // some DirectX graphics are cached
            RefreshGraphics();
        }

        /// <summary>
        /// Keeps the smallest minimum and the largest maximum per unit, and stores the first value
        /// for a unit as it is. With 0 stored, adding 5 keeps 0 while adding -2 replaces it.
        /// </summary>
        private void RefreshDisplaySetLimits(IParameterControllerProperties parameterController,
            ConcurrentDictionary<string, double> parameterMinimums, ConcurrentDictionary<string, double> parameterMaximums)
        {
            parameterMinimums.AddOrUpdate(parameterController.Units, parameterController.DisplayMinimum, (key, oldValue) => parameterController.DisplayMinimum < oldValue ? parameterController.DisplayMinimum : oldValue);
            parameterMaximums.AddOrUpdate(parameterController.Units, parameterController.DisplayMaximum, (key, oldValue) => parameterController.DisplayMaximum > oldValue ? parameterController.DisplayMaximum : oldValue);
        }

        /// <summary>
        /// Both colour-change and composite-session-sync events recolour every scatterplot, not
        /// only the sender, using the scene's print mode.
        /// </summary>
        private void RefreshScatterplotColors()
        {
            foreach (var scatterplot in displayModel.Scatterplots)
            {
                scatterplot.RefreshColor(Scene.IsInPrintMode);
            }
        }

        /// <summary>
        /// Paired with UnsubscribeFromEventsOn, which must remove the same two handlers.
        /// </summary>
        private void SubscribeToEventsOn(IScatterplotDisplaySet scatterplotDisplaySet)
        {
            scatterplotDisplaySet.SyncedToCompositeSessionKey += HandleSyncedToCompositeSessionKey;
            scatterplotDisplaySet.ColorChanged += HandleScatterplotDisplaySetColorChanged;
        }

        private void UnsubscribeFromEventsOn(IScatterplotDisplaySet scatterplotDisplaySet)
        {
            scatterplotDisplaySet.SyncedToCompositeSessionKey -= HandleSyncedToCompositeSessionKey;
            scatterplotDisplaySet.ColorChanged -= HandleScatterplotDisplaySetColorChanged;
        }

        /// <summary>
        /// The reference from AddRef is disposed when the using block ends, including when the
        /// update throws.
        /// </summary>
        private void Update(IGraphicsConversions conversions, IScatterplotRenderDetails scatterplot)
        {
            var scatterplotDataSet = dataSetController.GetScatterplotDataSet(scatterplot.DisplaySet.InstanceIdentifier);
            using (scatterplotDataSet.AddRef())
            {
                scatterplotDataSet.Released += DataSetWasReleasedUnderneathUs;

                // Empty data sets and non-drawable scatterplots are skipped. The z-axis flag is
                // true only when the set has a z axis and is completed. Both the current timeline
                // point and the fixed cursor point are passed.
                if (scatterplotDataSet.NumDataPoints > 0 && scatterplot.IsDrawable)
                {
                    var timelineView = timelineViewProvider.CurrentTimelineView;
                    scatterplot.Update(conversions, scatterplotDataSet, !scatterplotDataSet.HasNoZAxis && scatterplotDataSet.IsCompleted, referenceCursorEnabled, timelineView.Point, referenceCursorDataPoint);
                }

                scatterplotDataSet.Released -= DataSetWasReleasedUnderneathUs;
            }
        }

        /// <summary>
        /// One scatterplot is updated on the calling thread. Otherwise Parallel.ForEach runs one
        /// update per scatterplot, so these updates may run concurrently; an empty collection does
        /// nothing.
        /// </summary>
        private void Update(IGraphicsConversions conversions, ICollection<IScatterplotRenderDetails> scatterplots)
        {
            if (scatterplots.Count == 1)
            {
                Update(conversions, scatterplots.First());
            }
            else
            {
                ForEach(scatterplots, (sp) => { this.Update(conversions, sp); });
            }
        }

        /// <summary>
        /// Overwrites each bound with the merged per-unit value when one exists. A unit missing
        /// from a dictionary leaves that bound unchanged, for example a y axis whose set had only
        /// one result.
        /// </summary>
        private void UpdateDisplaySetLimits(IEnumerable<IScatterplotDisplaySet> parameterDisplaySets, 
            IDictionary<string, double> xAxisParameterMinimums, IDictionary<string, double> xAxisParameterMaximums,
            IDictionary<string, double> yAxisParameterMinimums, IDictionary<string, double> yAxisParameterMaximums)
        {
            foreach (var parameterDisplaySet in parameterDisplaySets)
            {
                var xAxisParameterController = parameterDisplaySet.ParameterControllers[0];
                if (xAxisParameterMinimums.ContainsKey(xAxisParameterController.Units))
                {
                    xAxisParameterController.DisplayMinimum = xAxisParameterMinimums[xAxisParameterController.Units];
                }
                if (xAxisParameterMaximums.ContainsKey(xAxisParameterController.Units))
                {
                    xAxisParameterController.DisplayMaximum = xAxisParameterMaximums[xAxisParameterController.Units];
                }

                var yAxisParameterController = parameterDisplaySet.ParameterControllers[1];
                if (yAxisParameterMinimums.ContainsKey(yAxisParameterController.Units))
                {
                    yAxisParameterController.DisplayMinimum = yAxisParameterMinimums[yAxisParameterController.Units];
                }
                if (yAxisParameterMaximums.ContainsKey(yAxisParameterController.Units))
                {
                    yAxisParameterController.DisplayMaximum = yAxisParameterMaximums[yAxisParameterController.Units];
                }
            }
        }
    }
}
