/*
 * Builds a loadmap heatmap showing how long a pair of parameter values spent in each cell of an
 * X-by-Y bucket grid, as a percentage of the data span. Display sets are registered with a local
 * display model and a data set controller. Controller events and the public update calls only
 * enqueue signals into signalQueue; Update drains them. A DataSeriesChanged signal rebuilds the
 * cell totals from the controller's data set, and an Invalidate signal publishes a new heatmap
 * series as ChartData. Axis ranges come from the first two parameter controllers' display limits,
 * split into equal buckets, while titles and label and tick providers are set on the dispatcher.
 * Changing a bucket count reallocates every array and marks the axes for re-initialisation.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Concurrency;
using SciChart.Charting.Model.DataSeries;
using SciChart.Charting.Model.DataSeries.Heatmap2DArrayDataSeries;
using SciChart.Charting.ViewportManagers;
using SciChart.Data.Model;
using ZenteRix.Api;
using ZenteRix.Api.Core.Diagnostics;
using ZenteRix.Api.Core.Presentation;
using ZenteRix.Api.Core.Signals;
using ZenteRix.Api.Data.Sessions;
using ZenteRix.Api.Data.Parameters;
using ZenteRix.Api.Extensions;
using ZenteRix.Api.Presentation;
using ZenteRix.Plugins.DisplaySetHelper.Data;
using ZenteRix.Plugins.DisplaySetHelper.DisplaySets;
using ZenteRix.Plugins.DisplaySetHelper.Interfaces;
using ZenteRix.Plugins.DisplaySetHelper.Signals;
using ZenteRix.Plugins.LoadmapDisplay.Interfaces;

namespace ZenteRix.Plugins.LoadmapDisplay.Loadmap
{
    internal sealed class LoadmapScene : DisposableBindableBase, ILoadmapScene
    {
        private readonly IDisplayModel displayModel;
        private readonly ILogger logger;
        private readonly IDispatcherSchedulerProvider schedulerProvider;

        private IDataSeries chartData;

        private double colorBarMaximum;
        private double colorBarMinimum;
        /// <summary>
        /// Percentage of total time per cell, indexed [y, x]. Cells that received no time are NaN
        /// after ResetDataSeriesZValues.
        /// </summary>
        private double[,] dataSeriesFormated;
        /// <summary>
        /// Accumulated timestamp differences per cell, indexed [y, x]. FormatDataSeries converts
        /// them to seconds with ToTimeSpan.
        /// </summary>
        private long[,] dataSeriesStore;
        /// <summary>
        /// Set once the axes have been initialised from a correctly configured display set. Cleared
        /// by Reset so that the next data result re-initialises the axes.
        /// </summary>
        private bool hasValidParameters;
        private bool isVisible;
        /// <summary>
        /// Set when bucket counts or limits change. It makes the next UpdateDisplaySetDataResult
        /// rebuild the axes even if hasValidParameters is already true.
        /// </summary>
        private bool requiresReset;

        private AxisLabelProvider xAxisLabelProvider;
        private DoubleRange xAxisRange;
        private AxisTickProvider xAxisTickProvider;
        private string xAxisTitle;
        private int xBucketCount;
        /// <summary>
        /// Ascending lower edge of each X bucket, used for binary search. The axis maximum itself
        /// is not stored.
        /// </summary>
        private double[] xBucketIndex;

        private AxisLabelProvider yAxisLabelProvider;
        private DoubleRange yAxisRange;
        private AxisTickProvider yAxisTickProvider;
        private string yAxisTitle;
        private int yBucketCount;
        private double[] yBucketIndex;

        /// <summary>
        /// Display sets keyed by instance identifier. The parameterless GetLoadmapDisplaySet
        /// returns a set only when exactly one is registered.
        /// </summary>
        private readonly IDictionary<Guid,IDisplaySet> addedParameterDisplaySetInstanceIdentifiers = new Dictionary<Guid, IDisplaySet>();

        /// <summary>
        /// Events and public calls only enqueue here. Data rebuilds and chart replacement happen
        /// when Update drains the queue.
        /// </summary>
        private readonly SignalQueue signalQueue = new();
        public event EventHandler ColorBarLimitsChanged;

        public IDataSeries ChartData
        {
            get => chartData;
            set
            {
                chartData = value;
                // Notifies on every assignment, including when the same series is assigned again.
                OnPropertyChanged(nameof(ChartData));
            }
        }

        public double ColorBarMaximum
        {
            get => colorBarMaximum;
            set
            {
                // ColorBarLimitsChanged fires only when SetProperty reports that the stored value
                // changed.
                if (SetProperty(ref colorBarMaximum, value, nameof(ColorBarMaximum)))
                    ColorBarLimitsChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public double ColorBarMinimum
        {
            get => colorBarMinimum;
            set
            {
                if (SetProperty(ref colorBarMinimum, value, nameof(ColorBarMinimum)))
                    ColorBarLimitsChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public ICompositeSessionContainerController CompositeSessionContainerController { get; set; }

        public IDataSetController DataSetController { get; private set; }

        public string Identity { get; set; }

        public bool IsActive { get; set; }

        public bool IsVisible
        {
            get => isVisible;
            set
            {
                isVisible = value;
                OnPropertyChanged(nameof(IsVisible));
            }
        }


        public bool ShouldUpdate { get; set; }

        public IViewportManager ViewportManager { get; }

        public AxisLabelProvider XAxisLabelProvider
        {
            get => xAxisLabelProvider;
            set
            {
                xAxisLabelProvider = value;
                OnPropertyChanged(nameof(XAxisLabelProvider));
            }
        }

        public DoubleRange XAxisRange
        {
            get => xAxisRange;
            set
            {
                // An equal range skips the notification.
                if (xAxisRange == value)
                    return;

                xAxisRange = value;
                OnPropertyChanged(nameof(XAxisRange));
            }
        }

        public AxisTickProvider XAxisTickProvider
        {
            get => xAxisTickProvider;
            set
            {
                xAxisTickProvider = value;
                OnPropertyChanged(nameof(XAxisTickProvider));
            }
        }

        public string XAxisTitle
        {
            get => xAxisTitle;
            set
            {
                xAxisTitle = value;
                OnPropertyChanged(nameof(XAxisTitle));
            }
        }

        /// <summary>
        /// Reallocates all arrays, which discards accumulated time and zeroes the bucket edges
        /// until InitialiseAxis runs again. It sets requiresReset so the next data result rebuilds
        /// the axes. No property-changed notification is raised for the count itself.
        /// </summary>
        public int XBucketCount
        {
            get => xBucketCount;
            set
            {
                if (xBucketCount == value)
                    return;

                xBucketCount = value;

                InitialiseArrays();
                RefreshXaxisLabelProvider();

                requiresReset = true;
            }
        }

        public AxisLabelProvider YAxisLabelProvider
        {
            get => yAxisLabelProvider;
            set
            {
                yAxisLabelProvider = value;
                OnPropertyChanged(nameof(YAxisLabelProvider));
            }
        }

        public DoubleRange YAxisRange
        {
            get => yAxisRange;
            set
            {
                if (yAxisRange == value)
                    return;

                yAxisRange = value;
                OnPropertyChanged(nameof(YAxisRange));
            }
        }

        public AxisTickProvider YAxisTickProvider
        {
            get => yAxisTickProvider;
            set
            {
                yAxisTickProvider = value;
                OnPropertyChanged(nameof(YAxisTickProvider));
            }
        }

        public string YAxisTitle
        {
            get => yAxisTitle;
            set
            {
                yAxisTitle = value;
                OnPropertyChanged(nameof(YAxisTitle));
            }
        }

        public int YBucketCount
        {
            get => yBucketCount;
            set
            {
                if (yBucketCount == value)
                    return; // no change

                yBucketCount = value;

                InitialiseArrays();
                // The label provider is refreshed only when exactly one display set is registered
                // and correctly configured.
                RefreshYAxisLabelProvider();
                requiresReset = true;
            }
        }

        /// <summary>
        /// Both bucket counts start at 0, so the arrays allocated here are empty until the counts
        /// are set.
        /// </summary>
        public LoadmapScene(ILogger logger, IDispatcherSchedulerProvider schedulerProvider, IDataSetControllerFactory dataSetControllerFactory)
        {
            this.logger = logger;
            this.schedulerProvider = schedulerProvider;
            displayModel = new DisplayModel(logger);

            ViewportManager = new DefaultViewportManager();
            DataSetController = dataSetControllerFactory.Create(displayModel);
            // This subscription is removed in UnsubscribeFromEvents during disposal.
            DataSetController.DataSetUpdated += HandleLoadmapDataSetUpdated;

            ColorBarMinimum = 0;
            ColorBarMaximum = 100;
            InitialiseArrays();
        }

        public void AddLoadmapDisplaySet(IDisplaySet loadmapDisplaySet)
        {
            // Dictionary.Add throws on a duplicate instance identifier, and it does so before the
            // set reaches the display model or the controller.
            addedParameterDisplaySetInstanceIdentifiers.Add(loadmapDisplaySet.InstanceIdentifier,loadmapDisplaySet);
            displayModel.AddDisplaySet(loadmapDisplaySet);
            DataSetController.AddDisplaySet(loadmapDisplaySet);
            Invalidate();
        }

        public bool ContainsParameterDisplaySet(Guid instanceIdentifier)
        {
            return addedParameterDisplaySetInstanceIdentifiers.ContainsKey(instanceIdentifier);
        }

        public void RemoveDisplaySet(Guid instanceIdentifier)
        {
            // The controller and the display model are asked to remove the identifier even when
            // this scene never registered it.
            DataSetController.RemoveDisplaySet(instanceIdentifier);
            displayModel.RemoveDisplaySet(instanceIdentifier);
            if (GetLoadmapDisplaySet(instanceIdentifier) != null)
            {
                addedParameterDisplaySetInstanceIdentifiers.Remove(instanceIdentifier);
            }
            Invalidate();
        }

        public void RemoveDisplaySets(IEnumerable<Guid> instanceIdentifiers)
        {
            foreach (Guid instanceIdentifier in instanceIdentifiers)
            {
                RemoveDisplaySet(instanceIdentifier);
            }
        }

        /// <summary>
        /// Clears cell totals to 0 and percentages to NaN. InitialiseAxis(null, null) returns
        /// immediately for both axes, so the current ranges, titles and bucket edges are kept.
        /// Clearing hasValidParameters makes the next data result re-initialise the axes.
        /// </summary>
        public void Reset()
        {
            ColorBarMinimum = 0;
            ColorBarMaximum = 100;
            ResetDataSeriesZValues();
            InitialiseAxis(null,null);
            hasValidParameters = false;
        }

        /// <summary>
        /// Only resets the scene and queues a redraw; the passed session is not read.
        /// </summary>
        public void SetCurrentSession(ICompositeSessionController primarySession)
        {
            Reset();
            Invalidate();
        }
        
        public void ToggleSelectedLoadmapVisibility()
        {
            IDisplaySet selectedDisplaySet = displayModel.SelectedDisplaySet;
            if (selectedDisplaySet == null)
                return;

            selectedDisplaySet.Visible = !selectedDisplaySet.Visible;       // toggle the visible property of the trace
            IsVisible = selectedDisplaySet.Visible;                         // visibility of the trace and the actual trace are now in sync
            DataSetController.UpdateForDisplaySet(selectedDisplaySet.InstanceIdentifier);          // recalculate the loadmap for the selected trace

            Invalidate();
        }

        public void UpdateDisplaySetDataResult(Guid instanceIdentifier)
        {
            // Axes are built the first time a correctly configured set reports data, or again
            // after a bucket-count or limit change. Otherwise only the data is refreshed.
            if (!hasValidParameters || requiresReset)
            {
                // only set the axis the first time we have a valid signal
                // or when we have had a reset
                IDisplaySet loadmapDisplaySet = GetLoadmapDisplaySet(instanceIdentifier);
                if (loadmapDisplaySet != null && loadmapDisplaySet.HasParametersCorrectlyConfigured())
                {
                    // Controller 0 drives the X axis and controller 1 drives the Y axis.
                    InitialiseAxis(loadmapDisplaySet.ParameterControllers[0],
                                   loadmapDisplaySet.ParameterControllers[1]);
                    // Trace visibility starts from the set's HideTrace flag and is mirrored into
                    // IsVisible.
                    loadmapDisplaySet.Visible = !loadmapDisplaySet.HideTrace;
                    IsVisible = loadmapDisplaySet.Visible;
                    hasValidParameters = true;
                    requiresReset = false;
                }

            }
            DataSetController.UpdateForDisplaySet(instanceIdentifier);

            Invalidate();
        }

        /// <summary>
        /// Reallocates the arrays at the current counts and re-reads the display limits into the
        /// axis ranges and bucket edges. It then queues a rebuild. requiresReset stays true, so the
        /// next UpdateDisplaySetDataResult initialises the axes again and only then clears it.
        /// </summary>
        public void UpdateLimits(Guid instanceIdentifier)
        {
            InitialiseArrays();
            requiresReset = true;
            IDisplaySet loadmapDisplaySet = GetLoadmapDisplaySet(instanceIdentifier);
            if (loadmapDisplaySet != null && loadmapDisplaySet.HasParametersCorrectlyConfigured())
            {
                InitialiseAxis(loadmapDisplaySet.ParameterControllers[0], loadmapDisplaySet.ParameterControllers[1]);
                hasValidParameters = true;
            }
            signalQueue.Enqueue(new DataSeriesChanged(instanceIdentifier));
        }

        /// <summary>
        /// elapsedTime is not used. Each call drains the queue once.
        /// </summary>
        public void Update(TimeSpan elapsedTime)
        {
            ProcessSignalQueue();
        }

        /// <summary>
        /// Exceptions during disposal are logged and not rethrown.
        /// </summary>
        protected override void OnDisposeManagedResources()
        {
            try
            {
                UnsubscribeFromEvents();

                DataSetController.Dispose();
                DataSetController = null;
            }
            catch (Exception exception)
            {
                logger.Error("Exception in Loadmap Dispose", exception);
            }
        }
        
        /// <summary>
        /// Comparisons with NaN are false, so empty (NaN) cells never become the minimum or
        /// maximum. If every cell is NaN, or there are no cells, the maximum stays -Infinity and
        /// the minimum +Infinity. Each limit that changes raises ColorBarLimitsChanged separately.
        /// </summary>
        private void CalculateZAxisRange()
        {
            double zMin = double.PositiveInfinity;
            double zMax = double.NegativeInfinity;
            for (int yIndex = 0; yIndex < YBucketCount; yIndex++)
            {
                for (int xIndex = 0; xIndex < XBucketCount; xIndex++)
                {
                    double dataValue = dataSeriesFormated[yIndex, xIndex];
                    if (dataValue < zMin)
                    {
                        zMin = dataValue;
                    }

                    if (dataValue > zMax)
                    {
                        zMax = dataValue;
                    }
                }
            }

            ColorBarMaximum = zMax;
            ColorBarMinimum = zMin;
        }

        /// <summary>
        /// Divides each cell's time by the span from the first to the last timestamp. For example,
        /// 2.5 s in a cell over a 10 s span gives 25. Cells whose percentage is 0 keep their NaN
        /// from the reset. The only caller ensures NumDataPoints is not zero.
        /// </summary>
        private void FormatDataSeries(IDataSet dataSet)
        {
            double totalSeconds = (dataSet.Timestamps[dataSet.NumDataPoints - 1] - dataSet.Timestamps[0]).ToTimeSpan().TotalSeconds;

            for (int xIndex = 0; xIndex < xBucketCount; xIndex++)
            {
                for (int yIndex = 0; yIndex < YBucketCount; yIndex++)
                {
                    double seconds = dataSeriesStore[yIndex, xIndex].ToTimeSpan().TotalSeconds;
                    double percentage = seconds / totalSeconds * 100;
                    if (Math.Abs(percentage) > 0)
                        dataSeriesFormated[yIndex, xIndex] = percentage;
                }
            }
        }

        private static string FormatTitle(IParameterController parameterController)
        {
            if (!string.IsNullOrWhiteSpace(parameterController.Units))
            {
                return parameterController.Name + " - " + parameterController.Units;
            }
            return parameterController.Name ?? "";
        }

        /// <summary>
        /// When there is an exact match, that edge's index is returned. Otherwise ~index is the
        /// insertion point, and one less is the bucket whose lower edge lies below the value. Edges
        /// [0, 25, 50, 75] and value 60 give ~3, then 3 - 1 = 2. Value 100 gives 4 - 1 = 3, the
        /// last bucket. A value below the first edge, or an empty array, gives -1.
        /// </summary>
        private static int GetBucketIndexForValue(double[] bucketArray, double value)
        {
            var index = Array.BinarySearch(bucketArray, value);
            if (index < 0)
                index = ~index - 1;
            return index;
        }

        private IDisplaySet GetLoadmapDisplaySet(Guid instanceIdentifier)
        {
            IDisplaySet displaySet;

            return addedParameterDisplaySetInstanceIdentifiers.TryGetValue(instanceIdentifier, out displaySet) ? displaySet : null;
        }

        /// <summary>
        /// Returns null when zero or several display sets are registered.
        /// </summary>
        private IDisplaySet GetLoadmapDisplaySet()
        {
            return addedParameterDisplaySetInstanceIdentifiers.Count == 1 ? addedParameterDisplaySetInstanceIdentifiers.First().Value : null;
        }

        /// <summary>
        /// For a known set that is not correctly configured, the scene resets, reallocates its
        /// arrays and rebuilds the axes from that set's controllers, then queues a redraw. Any
        /// other case, including an identifier this scene never registered, queues a data rebuild.
        /// </summary>
        private void HandleLoadmapDataSetUpdated(object sender, DataSetUpdatedEventArgs e)
        {
            IDisplaySet loadmapDisplaySet = GetLoadmapDisplaySet(e.InstanceIdentifier);

            if (loadmapDisplaySet != null && !loadmapDisplaySet.HasParametersCorrectlyConfigured())
            {
                Reset();
                InitialiseArrays();
                InitialiseAxis(loadmapDisplaySet.ParameterControllers[0],
                    loadmapDisplaySet.ParameterControllers[1]);
                Invalidate();
            }
            else
            {
                signalQueue.Enqueue(new DataSeriesChanged(e.InstanceIdentifier));
            }
        }

        /// <summary>
        /// Dimensions are [Y, X], so rows are Y buckets. New arrays are zero-filled, so percentages
        /// read 0 rather than NaN until ResetDataSeriesZValues runs.
        /// </summary>
        private void InitialiseArrays()
        {
            dataSeriesStore = new long[YBucketCount, XBucketCount];
            dataSeriesFormated = new double[YBucketCount, XBucketCount];
            xBucketIndex = new double[XBucketCount];
            yBucketIndex = new double[YBucketCount];
        }

        private void InitialiseAxis(IParameterController xParameterController, IParameterController yParameterController)
        {
            InitialiseXAxis(xParameterController);
            InitialiseYAxis(yParameterController);
        }

        private void InitialiseXAxis(IParameterController parameterController)
        {
            if (parameterController == null)
                return;

            // The range and bucket edges are set at once on the calling thread, so data binning
            // can use them before the scheduled UI work below runs.
            XAxisRange = new DoubleRange(parameterController.DisplayMinimum, parameterController.DisplayMaximum);

            InitialiseXAxisBuckets(XAxisRange);

            // The title and the label and tick providers are assigned through the dispatcher from
            // schedulerProvider, so they take effect later on that scheduler.
            Scheduler.Schedule(schedulerProvider.Dispatcher, () =>
                {
                    XAxisTitle = FormatTitle(parameterController);
                    XAxisLabelProvider = new AxisLabelProvider(parameterController, XBucketCount);
                    XAxisTickProvider = new AxisTickProvider(XBucketCount);
                });
        }


        /// <summary>
        /// Range 0..100 with 4 buckets gives delta 25 and edges 0, 25, 50, 75. With 0 buckets the
        /// loop does not run.
        /// </summary>
        private void InitialiseXAxisBuckets(DoubleRange axisRange)
        {
            double min = axisRange.Min;
            var delta = (axisRange.Max - axisRange.Min)/XBucketCount;

            for (int index = 0; index < XBucketCount; index++)
            {
                xBucketIndex[index] = min;
                min += delta;
            }
        }
        
        private void InitialiseYAxis(IParameterController parameterController)
        {
            if (parameterController == null)
                return;

            YAxisRange = new DoubleRange(parameterController.DisplayMinimum, parameterController.DisplayMaximum);

            InitialiseYAxisBuckets(YAxisRange);

            Scheduler.Schedule(schedulerProvider.Dispatcher, () =>
                {
                    YAxisTitle = FormatTitle(parameterController);
                    YAxisLabelProvider = new AxisLabelProvider(parameterController, YBucketCount);
                    YAxisTickProvider = new AxisTickProvider(YBucketCount);
                });
        }

        private void InitialiseYAxisBuckets(DoubleRange axisRange)
        {
            double min = axisRange.Min;
            var delta = (axisRange.Max - axisRange.Min) / YBucketCount;

            for (int index = 0; index < YBucketCount; index++)
            {
                yBucketIndex[index] = min;
                min += delta;
            }
        }

        /// <summary>
        /// Only queues the signal; the chart is rebuilt on the next Update.
        /// </summary>
        private void Invalidate()
        {
            signalQueue.Enqueue(new Invalidate());
        }

        /// <summary>
        /// Both axes start at 0 with step 1, so chart coordinates are bucket indices rather than
        /// parameter values. A new series object is created on each redraw.
        /// </summary>
        private void InvalidateChart()
        {
            ChartData = new UniformHeatmapDataSeries<double,double,double>(dataSeriesFormated, 0, 1, 0, 1, null);
        }

        /// <summary>
        /// The bounds are inclusive: a value equal to the range maximum is accepted and falls into
        /// the last bucket.
        /// </summary>
        private bool IsWithinValidRanges(double parameterValue, DoubleRange bucket)
        {
            bool valid = false;
            if (parameterValue >= bucket.Min && parameterValue <= bucket.Max)
            {
                valid = true;
            }

            return valid;
        }

        /// <summary>
        /// Coalesces a batch of signals. Any number of Invalidate signals cause a single chart
        /// rebuild, and when several DataSeriesChanged signals arrive only the last identifier is
        /// rebuilt. The data rebuild runs before the chart rebuild, and the Invalidate it enqueues
        /// is handled on the next Update because this batch is already dequeued. Any other signal
        /// type throws.
        /// </summary>
        private void ProcessSignalQueue()
        {
            bool shouldInvalidateChart = false;
            Guid updateDataSeriesId = Guid.Empty;

            var signalQueueItems = signalQueue.DequeueAllNew();
            for (int signalIndex = 0, count = signalQueueItems.Count; signalIndex < count; signalIndex++)
            {
                var signalQueueItem = signalQueueItems[signalIndex];
                var signalId = signalQueueItem.SignalId;

                if (signalId == SignalIds.InvalidateId)
                {
                    shouldInvalidateChart = true;
                }
                else if (signalId == SignalIds.DataSeriesChangedId)
                {
                    updateDataSeriesId = ((DataSeriesChanged)signalQueueItem).InstanceIdentifier;
                }
                else
                {
                    throw new InvalidOperationException("Unhandled signal: " + signalQueueItem.GetType().Name);
                }
            }
            // Guid.Empty marks that no DataSeriesChanged signal arrived in this batch.
            if (updateDataSeriesId != Guid.Empty)
            {
                UpdateDataSeries(updateDataSeriesId);
            }

            if (shouldInvalidateChart)
            {
                InvalidateChart();
            }
        }

        private void RefreshXaxisLabelProvider()
        {
            IDisplaySet loadmapDisplaySet = GetLoadmapDisplaySet();
            if (loadmapDisplaySet != null && loadmapDisplaySet.HasParametersCorrectlyConfigured())
            {
                XAxisLabelProvider = new AxisLabelProvider(loadmapDisplaySet.ParameterControllers[0], XBucketCount);
            }
        }
        private void RefreshYAxisLabelProvider()
        {
            IDisplaySet loadmapDisplaySet = GetLoadmapDisplaySet();
            if (loadmapDisplaySet != null && loadmapDisplaySet.HasParametersCorrectlyConfigured())
            {
                YAxisLabelProvider = new AxisLabelProvider(loadmapDisplaySet.ParameterControllers[1], YBucketCount);
            }
        }

        /// <summary>
        /// Totals go to 0 and percentages to NaN, so cells with no time stay empty in the heatmap
        /// and are skipped by the range calculation.
        /// </summary>
        private void ResetDataSeriesZValues()
        {
            for (int yIndex = 0; yIndex < YBucketCount; yIndex++)
            {
                for (int xIndex = 0; xIndex < XBucketCount; xIndex++)
                {
                    dataSeriesStore[yIndex, xIndex] = 0;
                    dataSeriesFormated[yIndex, xIndex] = double.NaN;
                }
            }
        }

        /// <summary>
        /// Each point is weighted by the time until the next timestamp. The last point reuses the
        /// previous interval, and a lone point gets 0. Timestamps 0, 10 and 30 give weights 10, 20
        /// and 20.
        /// </summary>
        private void SetDataSeries(IDataSet dataSet)
        {
            var dataPointCount = dataSet.NumDataPoints;

            for (int dataPointIndex = 0; dataPointIndex < dataPointCount; dataPointIndex++)
            {
                long nanoseconds = 0;
                if (dataPointIndex + 1 < dataPointCount)
                {
                    nanoseconds = dataSet.Timestamps[dataPointIndex + 1] - dataSet.Timestamps[dataPointIndex];
                }
                else if (dataPointIndex > 0)
                {
                    nanoseconds = dataSet.Timestamps[dataPointIndex] - dataSet.Timestamps[dataPointIndex - 1];
                }
                UpdateDataSeries(dataSet.XValues[dataPointIndex], dataSet.YValues[dataPointIndex], nanoseconds);
            }
        }

        private void UnsubscribeFromEvents()
        {
            DataSetController.DataSetUpdated -= HandleLoadmapDataSetUpdated;
        }

        /// <summary>
        /// Rebuilds the cells from scratch. When the data set is empty, all cells stay NaN, the
        /// color bar keeps its old limits and no redraw is queued here.
        /// </summary>
        private void UpdateDataSeries(Guid instanceIdentifier)
        {
            ResetDataSeriesZValues();
            var dataSet = DataSetController.GetDataSet(instanceIdentifier);
            if (dataSet.NumDataPoints != 0)
            {
                SetDataSeries(dataSet);
                FormatDataSeries(dataSet);
                CalculateZAxisRange();
                Invalidate();
            }
        }

        /// <summary>
        /// Adds one point's duration to its cell. NaN coordinates are skipped before any range or
        /// bucket lookup.
        /// </summary>
        private void UpdateDataSeries(double xParameterValue, double yParameterValue, long nanoseconds)
        {
            if (double.IsNaN(xParameterValue) || double.IsNaN(yParameterValue))
                return;

            if (!IsWithinValidRanges(xParameterValue, XAxisRange) || !IsWithinValidRanges(yParameterValue, YAxisRange))
            {
                // this might happen due to cached values from when we did our initial data fetch (which happen much faster than these).
                // since we're all set up for a new value range query, this stale data will be irrelevant and the fetched data should be valid.
                return;
            }

            // The range check ensures the value is at least the first edge, so these indices are
            // not negative when buckets exist.
            int xBucketIndexInt = GetBucketIndexForValue(xBucketIndex, xParameterValue);
            int yBucketIndexInt = GetBucketIndexForValue(yBucketIndex, yParameterValue);
            
            // A bucket count of 0 makes the search return -1; this check then drops the point
            // instead of indexing an empty array.
            if (xBucketIndexInt >= 0 && yBucketIndexInt >= 0)
            {
                dataSeriesStore[yBucketIndexInt, xBucketIndexInt] += nanoseconds;
            }

        }
    }
}
