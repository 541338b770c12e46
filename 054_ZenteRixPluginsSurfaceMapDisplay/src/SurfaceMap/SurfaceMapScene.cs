/*
 * Shows a 3D surface map and plots the samples of parameter display sets onto it, with each
 * sample's height read from the map by bilinear interpolation. A grid assigned to MapData sets the
 * axis ranges and builds the mesh on the dispatcher. Display sets registered through AddDisplaySet
 * feed a data set controller, and its update events enter a signal queue. Update drains that queue
 * each tick and rebuilds the projected point series and chart bindings. UpdatePoint places a
 * single cursor point at the sample nearest a given timestamp, and the value label is rebuilt from
 * it.
 */
using ZenteRix.Api;
using ZenteRix.Api.Core.Diagnostics;
using ZenteRix.Api.Core.Presentation;
using ZenteRix.Api.Core.Signals;
using ZenteRix.Api.Data.Parameters;
using ZenteRix.Api.Data.Sessions;
using ZenteRix.Api.Presentation;
using ZenteRix.Plugins.DisplaySetHelper.Data;
using ZenteRix.Plugins.DisplaySetHelper.DisplaySets;
using ZenteRix.Plugins.DisplaySetHelper.Interfaces;
using ZenteRix.Plugins.DisplaySetHelper.Signals;
using ZenteRix.Plugins.SurfaceMapDisplay.Enums;
using ZenteRix.Plugins.SurfaceMapDisplay.Helpers;
using ZenteRix.Plugins.SurfaceMapDisplay.Interfaces;
using SciChart.Charting3D.Model;
using SciChart.Charting3D.RenderableSeries;
using SciChart.Data.Model;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Concurrency;
using System.Windows.Media;

namespace ZenteRix.Plugins.SurfaceMapDisplay.SurfaceMap
{
    // This class is responsible for all the logic around a particular instance of the plugin to display its contents.
    internal sealed class SurfaceMapScene : DisposableBindableBase, ISurfaceMapScene, IUpdateable
    {
        /// <summary>
        /// Holds the same display sets as the local dictionary; AxisLabels looks up the primary
        /// session's set here, and the selected set for visibility toggling comes from here.
        /// </summary>
        private readonly IDisplayModel displayModel;
        /// <summary>
        /// Maps instance identifiers to registered display sets; GetDisplaySet, the MapData refresh
        /// loop and event unsubscription all depend on it, and AddDisplaySet throws on a duplicate
        /// key.
        /// </summary>
        private readonly IDictionary<Guid, IDisplaySet> addedParameterDisplaySetInstanceIdentifiers = new Dictionary<Guid, IDisplaySet>();
        private readonly ILogger logger;
        private readonly IDispatcherSchedulerProvider schedulerProvider;

        /// <summary>
        /// Reused cursor series: UpdatePoint clears and refills it in place, and InvalidateChart
        /// republishes the same instance through CursorPoint.
        /// </summary>
        private readonly XyzDataSeries3D<double> currentPoint = new XyzDataSeries3D<double>();
        /// <summary>
        /// Creates a private display model and a controller built on it, and subscribes to data set
        /// updates so that changes flow into the signal queue.
        /// </summary>
        public SurfaceMapScene(ILogger logger, IDispatcherSchedulerProvider schedulerProvider, IDataSetControllerFactory dataSetControllerFactory)
        {
            this.logger = logger;
            this.schedulerProvider = schedulerProvider;
            displayModel = new DisplayModel(logger);
            DataSetController = dataSetControllerFactory.Create(displayModel);
            DataSetController.DataSetUpdated += HandleDataSetUpdated;
        }

        public int AxisFontSize
        {
            get { return axisFontSize; }
            set
            {
                axisFontSize = value;
                OnPropertyChanged(nameof(AxisFontSize));
            }
        }

        /// <summary>
        /// Raises no change notification of its own; it re-derives the axis titles and units from
        /// the display set of the primary composite session, and the null-conditional chain keeps a
        /// missing controller or session from throwing.
        /// </summary>
        public AxisLabels AxisLabels
        {
            get { return axisLabels; }
            set
            {
                axisLabels = value;
                var displaySet = displayModel.DisplaySets.FirstOrDefault(ds => ds.CompositeSessionKey == CompositeSessionContainerController?.PrimaryCompositeSession?.Key);
                if (displaySet != null)
                {
                    RefreshAxisLabels(displaySet);
                }
            }
        }

        public Color BorderColor
        {
            get { return borderColor; }
            set
            {
                borderColor = value;
                OnPropertyChanged(nameof(BorderColor));
            }
        }

        public int BorderWidth
        {
            get { return borderWidth; }
            set
            {
                borderWidth = value;
                OnPropertyChanged(nameof(BorderWidth));
            }
        }

        public ICompositeSessionContainerController CompositeSessionContainerController { get; set; }

        public string CurrentValueLabelText
        {
            get { return currentValueLabelText; }
            set
            {
                currentValueLabelText = value;
                OnPropertyChanged(nameof(CurrentValueLabelText));
            }
        }

        public XyzDataSeries3D<double> CursorPoint
        {
            get { return cursorPoint; }
            private set
            {
                cursorPoint = value;
                OnPropertyChanged(nameof(CursorPoint));
            }
        }

        public Color CursorPointColor
        {
            get { return cursorPointColor; }
            set
            {
                cursorPointColor = value;
                OnPropertyChanged(nameof(CursorPointColor));
            }
        }

        public int CursorPointSize
        {
            get { return cursorPointSize; }
            set
            {
                cursorPointSize = value;
                OnPropertyChanged(nameof(CursorPointSize));
            }
        }

        public Color DataColor
        {
            get { return dataPointColor; }
            set
            {
                dataPointColor = value;
                OnPropertyChanged(nameof(DataColor));
            }
        }

        public XyzDataSeries3D<double> DataPointSeries
        {
            get { return dataPointSeries; }
            private set
            {
                dataPointSeries = value;
                OnPropertyChanged(nameof(DataPointSeries));
            }
        }

        public Color DataSeriesColor
        {
            get { return dataSeriesColor; }
            set
            {
                dataSeriesColor = value;
                OnPropertyChanged(nameof(DataSeriesColor));
            }
        }

        public float DataSeriesSize
        {
            get { return dataSeriesSize; }
            set
            {
                dataSeriesSize = value;
                OnPropertyChanged(nameof(DataSeriesSize));
            }
        }

        public IDataSetController DataSetController { get; private set; }

        public Color DisplayBackgroundColor
        {
            get { return displayBackgroundColor; }
            set
            {
                displayBackgroundColor = value;
                OnPropertyChanged(nameof(DisplayBackgroundColor));
            }
        }

        public string Identity { get; set; }

        public bool IsMapVisible
        {
            get { return isMapVisible; }
            set
            {
                isMapVisible = value;
                OnPropertyChanged(nameof(IsMapVisible));
            }
        }

        public bool IsVisible
        {
            get { return isVisible; }
            set
            {
                isVisible = value;
                OnPropertyChanged(nameof(IsVisible));
            }
        }

        public int LabelFontSize
        {
            get { return labelFontSize; }
            set
            {
                labelFontSize = value;
                OnPropertyChanged(nameof(LabelFontSize));
            }
        }

        public Color MapColor
        {
            get { return mapColor; }
            set
            {
                mapColor = value;
                OnPropertyChanged(nameof(MapColor));
            }
        }

        public MeshPaletteMode MapColoringMode
        {
            get { return mapColoringMode; }
            set
            {
                mapColoringMode = value;
                OnPropertyChanged(nameof(MapColoringMode));
            }
        }

        /// <summary>
        /// Needs a non-null value and a set CompositeSessionContainerController, since both are
        /// dereferenced without null checks; the axis ranges come straight from the grid's bounds.
        /// </summary>
        public GridDataSetParams MapData
        {
            get { return mapData; }
            set
            {
                mapData = value;
                XRange = new DoubleRange(value.XMin, value.XMax);
                YRange = new DoubleRange(value.YMin, value.YMax);
                ZRange = new DoubleRange(value.ZMin, value.ZMax);
                // Only schedules the mesh build, so isMapFileLoaded may still be false when the
                // loop below asks the controller to refresh each display set.
                DrawMap();
                // Only configured display sets in the primary session are refreshed, so their
                // samples get projected onto the new surface.
                foreach(var displaySet in addedParameterDisplaySetInstanceIdentifiers.Values)
                {
                    var compositeSessionKey = displaySet.CompositeSessionKey;
                    if(compositeSessionKey == CompositeSessionContainerController.PrimaryCompositeSession?.Key && displaySet.HasParametersCorrectlyConfigured())
                    {
                        UpdateDisplaySetDataResult(displaySet.InstanceIdentifier);
                    }
                }
            }
        }

        public double MapOpacity
        {
            get { return mapOpacity; }
            set
            {
                mapOpacity = value;
                OnPropertyChanged(nameof(MapOpacity));
            }
        }

        public NonUniformGridDataSeries3D<double> MapSeries
        {
            get { return mapSeries; }
            private set
            {
                mapSeries = value;
                OnPropertyChanged(nameof(MapSeries));
            }
        }

        public DrawMeshAs MapStyle
        {
            get { return meshStyle; }
            set
            {
                meshStyle = value;
                OnPropertyChanged(nameof(MapStyle));
            }
        }

        public double MapWireframeWidth
        {
            get { return mapWireframeWidth; }
            set
            {
                mapWireframeWidth = value;
                OnPropertyChanged(nameof(MapWireframeWidth));
            }
        }

        public string ParameterXName
        {
            get { return parameterXName; }
            set
            {
                parameterXName = value;
                OnPropertyChanged(nameof(ParameterXName));
            }
        }

        public string ParameterZName
        {
            get { return parameterZName; }
            set
            {
                parameterZName = value;
                OnPropertyChanged(nameof(ParameterZName));
            }
        }

        public bool ShouldUpdate { get; set; }

        public bool ShowBackgroundBands
        {
            get { return showBackgroundBands; }
            set
            {
                showBackgroundBands = value;
                OnPropertyChanged(nameof(ShowBackgroundBands));
            }
        }

        public bool ShowDataPointTooltips
        {
            get { return showDataPointTooltips; }
            set
            {
                showDataPointTooltips = value;
                OnPropertyChanged(nameof(ShowDataPointTooltips));
            }
        }

        public bool ShowMajorGridlines
        {
            get { return showMajorGridlines; }
            set
            {
                showMajorGridlines = value;
                OnPropertyChanged(nameof(ShowMajorGridlines));
            }
        }

        public bool ShowMajorTicks
        {
            get { return showMajorTicks; }
            set
            {
                showMajorTicks = value;
                OnPropertyChanged(nameof(ShowMajorTicks));
            }
        }

        public bool ShowMapPointTooltips
        {
            get { return showMapPointTooltips; }
            set
            {
                showMapPointTooltips = value;
                OnPropertyChanged(nameof(ShowMapPointTooltips));
            }
        }

        public bool ShowMinorGridlines
        {
            get { return showMinorGridlines; }
            set
            {
                showMinorGridlines = value;
                OnPropertyChanged(nameof(ShowMinorGridlines));
            }
        }

        public bool ShowMinorTicks
        {
            get { return showMinorTicks; }
            set
            {
                showMinorTicks = value;
                OnPropertyChanged(nameof(ShowMinorTicks));
            }
        }

        public bool ShowXyzGizmo
        {
            get { return showXyzGizmo; }
            set
            {
                showXyzGizmo = value;
                OnPropertyChanged(nameof(ShowXyzGizmo));
            }
        }

        public SolidColorBrush TextColor
        {
            get { return textColorBrush; }
            set
            {
                textColorBrush = value;
                OnPropertyChanged(nameof(TextColor));
            }
        }

        public string XAxisTitle
        {
            get { return xAxisTitle; }
            set
            {
                xAxisTitle = value;
                OnPropertyChanged(nameof(XAxisTitle));
            }
        }

        public DoubleRange XRange
        {
            get { return xRange; }
            set
            {
                xRange = value;
                OnPropertyChanged(nameof(XRange));
            }
        }

        public string YAxisTitle
        {
            get { return yAxisTitle; }
            set
            {
                yAxisTitle = value;
                OnPropertyChanged(nameof(YAxisTitle));
            }
        }

        public DoubleRange YRange
        {
            get { return yRange; }
            set
            {
                yRange = value;
                OnPropertyChanged(nameof(YRange));
            }
        }

        public DoubleRange ZRange
        {
            get { return zRange; }
            set
            {
                zRange = value;
                OnPropertyChanged(nameof(ZRange));
            }
        }

        /// <summary>
        /// Registers the display set in the local dictionary, the display model and the controller,
        /// in that order, before listening for colour changes; a second add with the same
        /// identifier throws from Dictionary.Add.
        /// </summary>
        public void AddDisplaySet(IDisplaySet displaySet)
        {
            addedParameterDisplaySetInstanceIdentifiers.Add(displaySet.InstanceIdentifier, displaySet);
            displayModel.AddDisplaySet(displaySet);
            DataSetController.AddDisplaySet(displaySet);
            displaySet.ColorChanged += HandleColorChanged;
            Invalidate();
        }

        public bool ContainsParameterDisplaySet(Guid instanceIdentifier)
        {
            return addedParameterDisplaySetInstanceIdentifiers.ContainsKey(instanceIdentifier);
        }

        /// <summary>
        /// Clearing isMapFileLoaded makes UpdatePoint, UpdateDataSeries and InvalidateChart skip
        /// their work until DrawNonUniformMesh runs again; MapData must already be assigned.
        /// </summary>
        public void DeleteMap()
        {
            MapSeries?.Clear();
            DataPointSeries?.Clear();
            CursorPoint?.Clear();
            MapData.DataSet?.Clear();
            isMapFileLoaded = false;
        }

        /// <summary>
        /// Applies persisted settings. Text colour, border colour and border width go to their
        /// fields directly and raise no change notification, and the closing Invalidate goes
        /// through the dispatcher rather than running inline.
        /// </summary>
        public void Initialize(AxisLabels axisLabels, int axisFontSize, int labelFontSize, Color mapColor, double mapOpacity, double mapWireframeWidth, bool colorMap, ColoringMode coloringMode, bool showMap, bool showMapPointTooltips, bool showDataPointTooltips, bool showBackgroundBands, bool showMajorGridlines, bool showMinorGridlines, bool showMajorTicks, bool showMinorTicks, bool showXyzGizmo, Color textColor, Color borderColor, int borderWidth, int dataPointSize, int cursorPointSize, Color cursorPointColor)
        {
            // With no configured display set yet, hasValidParameters is false and this setter
            // clears the axis titles and units.
            AxisLabels = axisLabels;
            AxisFontSize = axisFontSize;
            LabelFontSize = labelFontSize;
            MapColor = mapColor;
            MapOpacity = mapOpacity;
            MapWireframeWidth = mapWireframeWidth;
            ShowMapPointTooltips = showMapPointTooltips;
            ShowDataPointTooltips = showDataPointTooltips;
            ShowBackgroundBands = showBackgroundBands;
            ShowMajorGridlines = showMajorGridlines;
            ShowMinorGridlines = showMinorGridlines;
            ShowMajorTicks = showMajorTicks;
            ShowMinorTicks = showMinorTicks;
            ShowXyzGizmo = showXyzGizmo;
            textColorBrush = textColor.ToSolidColorBrush(true);
            this.borderColor = borderColor;
            this.borderWidth = borderWidth;
            DataSeriesSize = dataPointSize;
            CursorPointSize = cursorPointSize;
            CursorPointColor = cursorPointColor;
            // Map visibility and mesh style are derived together from the two flags rather than
            // set independently.
            UpdateMapAppearance(showMap, colorMap);
            UpdateColoringMode(coloringMode);
            schedulerProvider.Dispatcher.Schedule(() => Invalidate());
        }

        /// <summary>
        /// The controller and display model are told to remove the identifier even when this scene
        /// never registered it; the local entry and the colour handler are dropped only for known
        /// sets.
        /// </summary>
        public void RemoveDisplaySet(Guid instanceIdentifier)
        {
            DataSetController.RemoveDisplaySet(instanceIdentifier);
            displayModel.RemoveDisplaySet(instanceIdentifier);
            var displaySet = GetDisplaySet(instanceIdentifier);
            if (displaySet != null)
            {
                addedParameterDisplaySetInstanceIdentifiers.Remove(instanceIdentifier);
                displaySet.ColorChanged -= HandleColorChanged;
            }
            Invalidate();
        }

        /// <summary>
        /// Clearing hasValidParameters makes the next UpdateDisplaySetDataResult for a configured
        /// set recompute axis titles, units and visibility.
        /// </summary>
        public void Reset()
        {
            hasValidParameters = false;
            ResetAxisLabels();
        }

        /// <summary>
        /// The session argument is not read; switching sessions resets labels and queues a redraw.
        /// </summary>
        public void SetCurrentSession(ICompositeSessionController primarySession)
        {
            Reset();
            Invalidate();
        }

        /// <summary>
        /// The stored prefix keeps a trailing space, for example names "A" and "B" give "(A, B) ",
        /// which precedes the coordinate part of the current value label.
        /// </summary>
        public void SetParameterNamesForLabelText(string parameterName1, string parameterName2)
        {
            ParameterXName = parameterName1;
            ParameterZName = parameterName2;
            parameterNamesForLabelText = $"({parameterName1}, {parameterName2}) ";
        }

        /// <summary>
        /// Raises the label change at once, but the label text only picks up the new units when
        /// InvalidateChart next rebuilds it from the cursor point.
        /// </summary>
        public void SetParameterUnitsForLabelText(string parameter1Unit, string parameter2Unit)
        {
            parameter1UnitsForLabelText = parameter1Unit;
            parameter2UnitsForLabelText = parameter2Unit;
            OnPropertyChanged(nameof(CurrentValueLabelText));
        }

        /// <summary>
        /// Does nothing when no display set is selected; otherwise flips its visibility, mirrors it
        /// into IsVisible and asks the controller to recompute that set.
        /// </summary>
        public void ToggleSelectedDisplaySetVisibility()
        {
            var selectedDisplaySet = displayModel.SelectedDisplaySet;
            if (selectedDisplaySet == null)
            {
                return;
            }
            selectedDisplaySet.Visible = !selectedDisplaySet.Visible;
            IsVisible = selectedDisplaySet.Visible;
            DataSetController.UpdateForDisplaySet(selectedDisplaySet.InstanceIdentifier);
            Invalidate();
        }

        /// <summary>
        /// Maps the plugin's coloring choice onto the chart's palette mode; an unrecognised value
        /// is logged and leaves MapColoringMode unchanged.
        /// </summary>
        public void UpdateColoringMode(ColoringMode mode)
        {
            switch (mode)
            {
                case ColoringMode.Gradient:
                    {
                        MapColoringMode = MeshPaletteMode.HeightMapInterpolated;
                        break;
                    }
                case ColoringMode.Textured:
                    {
                        MapColoringMode = MeshPaletteMode.Textured;
                        break;
                    }
                case ColoringMode.TexturedSolidCells:
                    {
                        MapColoringMode = MeshPaletteMode.TexturedSolidCells;
                        break;
                    }
                default:
                    {
                        logger.Error($"Unknown {nameof(ColoringMode)}: {mode}");
                        break;
                    }
            }
        }

        /// <summary>
        /// The first configured display set after a reset sets hasValidParameters, which fixes axis
        /// titles, units and visibility from that set. Later calls skip this block and only ask the
        /// controller to recompute before queuing a redraw.
        /// </summary>
        public void UpdateDisplaySetDataResult(Guid instanceIdentifier)
        {
            if (!hasValidParameters)
            {
                var displaySet = GetDisplaySet(instanceIdentifier);
                if (displaySet != null && displaySet.HasParametersCorrectlyConfigured())
                {
                    hasValidParameters = true;

                    RefreshAxisLabels(displaySet);
                    // A set whose HideTrace flag is true starts hidden, and IsVisible follows it.
                    displaySet.Visible = !displaySet.HideTrace;
                    IsVisible = displaySet.Visible;
                }
            }

            DataSetController.UpdateForDisplaySet(instanceIdentifier);

            Invalidate();
        }

        /// <summary>
        /// When both flags are true the mesh is solid, and showMap alone gives a wireframe. colour
        /// alone gives a solid wireframe, and with both false the map is hidden with MapStyle left
        /// as it was.
        /// </summary>
        public void UpdateMapAppearance(bool showMap, bool colour)
        {
            if (showMap)
            {
                if (colour)
                {
                    MapStyle = DrawMeshAs.SolidMesh;
                    IsMapVisible = true;
                }
                else
                {
                    MapStyle = DrawMeshAs.Wireframe;
                    IsMapVisible = true;
                }
            }
            else
            {
                if (colour)
                {
                    MapStyle = DrawMeshAs.SolidWireFrame;
                    IsMapVisible = true;
                }
                else
                {
                    IsMapVisible = false;
                }
            }
        }

        /// <summary>
        /// Places the cursor on the most recent sample at or before the given timestamp, within the
        /// limits of BinarySearchForMostRecentSample. It returns early when no map is loaded, the
        /// data set is empty, the grid is missing, or the timestamp precedes the first sample.
        /// </summary>
        public void UpdatePoint(long point, Guid instanceIdentifier)
        {
            if (!isMapFileLoaded)
            {
                return;
            }

            var dataSet = DataSetController.GetDataSet(instanceIdentifier);
            if (dataSet.NumDataPoints == 0)
            {
                return;
            }

            if (MapData.DataSet == null)
            {
                return;
            }

            if (dataSet.Timestamps[0] > point)
            {
                return;
            }

            var sampleIndex = BinarySearchForMostRecentSample(dataSet.Timestamps, dataSet.NumDataPoints, point);

            // The cursor is cleared before interpolation, so a sample outside the map leaves it
            // empty; InvalidateChart then keeps the previous label text.
            currentPoint.Clear();

            var x = dataSet.XValues[sampleIndex];
            // The data set's Y values serve as the map's Z coordinate, and the height comes from
            // the surface itself.
            var z = dataSet.YValues[sampleIndex];
            if (BilinearInterpolator.SmashYValue(MapData, x, z, out var y))
            {
                currentPoint.Append(x, y, z);
            }

            schedulerProvider.Dispatcher.Schedule(() => Invalidate());
        }

        /// <summary>
        /// Called once per update tick; all queued work from events and setters is applied here,
        /// batched per tick.
        /// </summary>
        public void Update(TimeSpan elapsedTime)
        {
            ProcessSignalQueue();
        }

        /// <summary>
        /// Unsubscribes before disposing the controller so that no update event reaches this scene
        /// while the controller is being torn down.
        /// </summary>
        protected override void OnDisposeManagedResources()
        {
            UnsubscribeFromEvents();
            DataSetController.Dispose();
            DataSetController = null;
        }

        /// <summary>
        /// Requires valueCount of at least one, ascending values and values[0] &lt;= target, which
        /// UpdatePoint checks first. If the last value is below the target it returns the last
        /// index; otherwise it narrows low and high until they are adjacent and returns low.
        /// Example: values 10, 20, 30, 40 with target 25 give mid 1 (low=1), then mid 2 (high=2),
        /// so it returns index 1.
        /// </summary>
        private int BinarySearchForMostRecentSample(long[] values, int valueCount, long target)
        {
            var low = 0;
            var high = valueCount - 1;

            if (values[high] < target)
            {
                return high;
            }

            var mid = high / 2;
            while (high - low > 1)
            {
                mid = low + (high - low) / 2;

                if (values[mid] <= target)
                {
                    low = mid;
                }
                else
                {
                    high = mid;
                }
            }

            return low;
        }

        /// <summary>
        /// Returns early without a grid; otherwise the mesh is built on the dispatcher, and any
        /// exception there is logged instead of propagating.
        /// </summary>
        private void DrawMap()
        {
            if (MapData.DataSet == null)
            {
                return;
            }
            schedulerProvider.Dispatcher.Schedule(() =>
            {
                try
                {
                    DrawNonUniformMesh(MapData.XSize, MapData.ZSize, MapData.XAxisValues, MapData.ZAxisValues, MapData.DataSet);
                }
                catch (Exception e)
                {
                    logger.Error("Error drawing surface map.", e);
                }
            });
        }

        /// <summary>
        /// The mesh is indexed [z, x] and yValues holds one list per Z row. With xSize 3 and zSize
        /// 2, yValues needs 2 rows of at least 3 heights each, and the axis lookups need 3 X and 2
        /// Z entries.
        /// </summary>
        private void DrawNonUniformMesh(int xSize, int zSize, IList<double> xAxisValues, IList<double> zAxisValues, IList<List<double>> yValues)
        {
            var mesh = new NonUniformGridDataSeries3D<double>(xSize, zSize, xIndex => xAxisValues[xIndex], zIndex => zAxisValues[zIndex]);

            for (var x = 0; x < xSize; x++)
            {
                for (var z = 0; z < zSize; z++)
                {
                    mesh[z, x] = yValues[z][x];
                }
            }

            MapSeries = mesh;
            // Set only after MapSeries holds the finished mesh, so the loaded flag never signals a
            // half-built surface.
            isMapFileLoaded = true;
        }

        /// <summary>
        /// Returns the parameter name, its units, or both as "Name (Units)", for example "Speed
        /// (km/h)". A null controller or an AxisLabels value outside these three gives an empty
        /// string.
        /// </summary>
        private string GetAxisLabel(IParameterController parameterController)
        {
            if (parameterController == null)
            {
                return string.Empty;
            }
            switch (AxisLabels)
            {
                case AxisLabels.Name:
                    {
                        return parameterController.Name;
                    }
                case AxisLabels.Units:
                    {
                        return parameterController.Units;
                    }
                case AxisLabels.Both:
                    {
                        return $"{parameterController.Name} ({parameterController.Units})";
                    }
            }
            return string.Empty;
        }

        private IDisplaySet GetDisplaySet(Guid instanceIdentifier)
        {
            if (addedParameterDisplaySetInstanceIdentifiers.TryGetValue(instanceIdentifier, out var displaySet))
            {
                return displaySet;
            }

            return null;
        }

        /// <summary>
        /// Any colour change on a registered display set re-runs the data result update for that
        /// set.
        /// </summary>
        private void HandleColorChanged(object sender, EventArgs e)
        {
            var displaySet = (IDisplaySet)sender;

            UpdateDisplaySetDataResult(displaySet.InstanceIdentifier);
        }

        /// <summary>
        /// A known display set with misconfigured parameters resets the labels and redraws. Every
        /// other update, including one for an identifier this scene never registered, is queued as
        /// a data series change.
        /// </summary>
        private void HandleDataSetUpdated(object sender, DataSetUpdatedEventArgs e)
        {
            var displaySet = GetDisplaySet(e.InstanceIdentifier);

            if (displaySet != null && !displaySet.HasParametersCorrectlyConfigured())
            {
                Reset();
                Invalidate();
            }
            else
            {
                signalQueue.Enqueue(new DataSeriesChanged(e.InstanceIdentifier));
            }
        }

        /// <summary>
        /// Only enqueues a signal; several calls within one tick collapse into a single
        /// InvalidateChart in ProcessSignalQueue.
        /// </summary>
        private void Invalidate()
        {
            signalQueue.Enqueue(new Invalidate());
        }

        /// <summary>
        /// Runs on the dispatcher and publishes the projected series and the cursor only when a map
        /// is loaded.
        /// </summary>
        private void InvalidateChart()
        {
            schedulerProvider.Dispatcher.Schedule(() =>
            {
                if (isMapFileLoaded)
                {
                    DataPointSeries = xyzData;
                    CursorPoint = currentPoint;
                    // This indexes element 0 of currentPoint, so it runs only when the cursor series
                    // holds a point. UpdatePoint can leave it empty when interpolation fails.
                    if (currentPoint.XValues.Count > 0)
                    {
                        // Coordinates are rounded to two places and units follow with no space;
                        // for names P and Q and units m and s, this gives "(P, Q) (1.23m, 4.5s) =
                        // 6.78".
                        CurrentValueLabelText = $"{parameterNamesForLabelText}({Math.Round(currentPoint.XValues[0], 2)}{parameter1UnitsForLabelText}, {Math.Round(currentPoint.ZValues[0], 2)}{parameter2UnitsForLabelText}) = {Math.Round(currentPoint.YValues[0], 2)}";
                    }
                    // Raised even when the text above was not rebuilt.
                    OnPropertyChanged(nameof(CurrentValueLabelText));
                }
            });
        }

        /// <summary>
        /// Collects every queued signal before acting. Any number of Invalidate signals becomes one
        /// chart refresh, and only the identifier from the last DataSeriesChanged in the batch is
        /// rebuilt. An unknown signal type throws.
        /// </summary>
        private void ProcessSignalQueue()
        {
            var invalidate = false;
            var instanceIdentifier = Guid.Empty;

            var signals = signalQueue.DequeueAllNew();
            for (int i = 0, count = signals.Count; i < count; ++i)
            {
                var signal = signals[i];
                var signalId = signal.SignalId;

                if (signalId == SignalIds.InvalidateId)
                {
                    invalidate = true;
                }
                else if (signalId == SignalIds.DataSeriesChangedId)
                {
                    instanceIdentifier = ((DataSeriesChanged)signal).InstanceIdentifier;
                }
                else
                {
                    throw new InvalidOperationException($"Unhandled signal: {signal.GetType().Name}");
                }
            }

            // The data series is rebuilt before the chart refresh, so a refresh in the same tick
            // sees the newest xyzData that the dispatcher has already swapped in.
            if (instanceIdentifier != Guid.Empty)
            {
                UpdateDataSeries(instanceIdentifier);
            }

            if (invalidate)
            {
                InvalidateChart();
            }
        }

        /// <summary>
        /// Needs at least two parameter controllers when hasValidParameters is set: index 0 feeds
        /// the X title and first unit, and index 1 feeds the Y title and second unit. Otherwise
        /// titles and units are cleared.
        /// </summary>
        private void RefreshAxisLabels(IDisplaySet displaySet)
        {
            if (hasValidParameters)
            {
                XAxisTitle = GetAxisLabel(displaySet.ParameterControllers[0]);
                YAxisTitle = GetAxisLabel(displaySet.ParameterControllers[1]);
                parameter1UnitsForLabelText = displaySet.ParameterControllers[0].Units;
                parameter2UnitsForLabelText = displaySet.ParameterControllers[1].Units;
            }
            else
            {
                XAxisTitle = string.Empty;
                YAxisTitle = string.Empty;
                parameter1UnitsForLabelText = string.Empty;
                parameter2UnitsForLabelText = string.Empty;
            }
        }

        /// <summary>
        /// Clears only the titles; the unit strings for the value label keep their last values.
        /// </summary>
        private void ResetAxisLabels()
        {
            XAxisTitle = string.Empty;
            YAxisTitle = string.Empty;
        }

        private void UnsubscribeFromEvents()
        {
            DataSetController.DataSetUpdated -= HandleDataSetUpdated;
        }

        /// <summary>
        /// Projects every sample onto the map and drops those for which interpolation fails. The
        /// data set's X values stay as X and its Y values become Z, with Y the interpolated surface
        /// height.
        /// </summary>
        private void UpdateDataSeries(Guid instanceIdentifier)
        {
            if (!isMapFileLoaded)
            {
                return;
            }

            var dataSet = DataSetController.GetDataSet(instanceIdentifier);
            if (dataSet.NumDataPoints == 0)
            {
                return;
            }

            if (MapData.DataSet == null)
            {
                return;
            }

            // The series is built off the dispatcher and swapped into xyzData on it, so
            // InvalidateChart never sees a partly filled series.
            var newDataSeries = new XyzDataSeries3D<double>();
            var xValues = dataSet.XValues;
            var yValues = dataSet.YValues;
            for (var i = 0; i < dataSet.NumDataPoints; i++)
            {
                if(BilinearInterpolator.SmashYValue(MapData, xValues[i], yValues[i], out var y))
                {
                    newDataSeries.Append(xValues[i], y, yValues[i]);
                }
            }
            schedulerProvider.Dispatcher.Schedule(() =>
            {
                xyzData = newDataSeries;
                // Queues a refresh, so the new series reaches DataPointSeries on the next tick's
                // InvalidateChart.
                Invalidate();
            });
        }

        #region Private fields

        private int axisFontSize;

        private AxisLabels axisLabels;

        /// <summary>
        /// Buffers Invalidate and DataSeriesChanged signals from events and setters until Update
        /// drains them.
        /// </summary>
        private readonly SignalQueue signalQueue = new SignalQueue();

        private Color borderColor;

        private int borderWidth;

        private string currentValueLabelText;

        private XyzDataSeries3D<double> cursorPoint;

        private Color cursorPointColor;

        private int cursorPointSize;

        /// <summary>
        /// Backs the DataColor property.
        /// </summary>
        private Color dataPointColor;

        private XyzDataSeries3D<double> dataPointSeries;

        private Color dataSeriesColor;

        private float dataSeriesSize;

        private Color displayBackgroundColor;

        /// <summary>
        /// Becomes true once the first correctly configured display set has set the axis labels;
        /// Reset clears it.
        /// </summary>
        private bool hasValidParameters;

        /// <summary>
        /// Set only by DrawNonUniformMesh and cleared by DeleteMap; it gates point projection,
        /// cursor updates and chart publishing.
        /// </summary>
        private bool isMapFileLoaded;

        private bool isMapVisible;

        private bool isVisible;

        private int labelFontSize;

        private Color mapColor;

        private MeshPaletteMode mapColoringMode;

        private GridDataSetParams mapData;

        private double mapOpacity;

        private NonUniformGridDataSeries3D<double> mapSeries;

        private double mapWireframeWidth;

        /// <summary>
        /// Backs the MapStyle property.
        /// </summary>
        private DrawMeshAs meshStyle;

        private string parameter1UnitsForLabelText;

        private string parameter2UnitsForLabelText;

        /// <summary>
        /// Holds the "(name1, name2) " prefix of the current value label.
        /// </summary>
        private string parameterNamesForLabelText;

        private string parameterXName;

        private string parameterZName;

        private bool showBackgroundBands;

        private bool showDataPointTooltips;

        private bool showMajorGridlines;

        private bool showMajorTicks;

        private bool showMapPointTooltips;

        private bool showMinorGridlines;

        private bool showMinorTicks;

        private bool showXyzGizmo;

        private SolidColorBrush textColorBrush;

        /// <summary>
        /// Latest projected sample series; UpdateDataSeries replaces it on the dispatcher and
        /// InvalidateChart publishes it as DataPointSeries.
        /// </summary>
        private XyzDataSeries3D<double> xyzData = new XyzDataSeries3D<double>();

        private string xAxisTitle;

        private DoubleRange xRange;

        private string yAxisTitle;

        private DoubleRange yRange;

        private DoubleRange zRange;

        #endregion
    }
}
