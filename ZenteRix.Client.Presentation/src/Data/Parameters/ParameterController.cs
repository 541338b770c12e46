using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using PRIDETIX.SqlRace.Domain.Infrastructure.Formatting;
using SELNEVO.Core;
using ZenteRix.Api;
using ZenteRix.Api.AxisMapping;
using ZenteRix.Api.Core;
using ZenteRix.Api.Data;
using ZenteRix.Api.Data.ParameterDataAccess;
using ZenteRix.Api.Data.Parameters;
using ZenteRix.Api.Data.Request;
using ZenteRix.Api.Model;

namespace ZenteRix.Client.Presentation.Data.Parameters
{
    /// <summary>
    /// <see cref="IParameterController"/>: a parameter of a composite session as a display shows it. Its values are read
    /// through the parameter data access of <see cref="IPdaService"/> for its composite session; the display's settings
    /// for it are kept in its <see cref="ParameterModel"/> (defaults from the parameter).
    /// </summary>
    public sealed class ParameterController : IParameterController
    {
        private readonly IPdaService pdaService;
        /// <summary>
        /// Guards pda, compositeSessionKey and every positioned read; GoTo followed by a read must
        /// not be split by another thread's GoTo.
        /// </summary>
        private readonly object pdaLock = new object();
        /// <summary>
        /// A semaphore rather than a lock, because the result handed out by GetResultLocked
        /// releases it through a callback that may run on another thread, and a Monitor can only be
        /// exited by its owner.
        /// </summary>
        private readonly SemaphoreSlim resultLock = new SemaphoreSlim(1, 1);
        private ICompositePdaAdapter pda;
        private CompositeSessionKey compositeSessionKey;
        /// <summary>
        /// Ids of requests made while the parameter was not in its session; ResumeDataRetrieval
        /// runs them under these same ids.
        /// </summary>
        private readonly List<Guid> heldRequests = new List<Guid>();
        private ParameterValues sampleValues;
        private IDataRequest sampleRequest;
        private bool isSelected;
        private bool isPrimary;
        private IDataRange statisticsRequestLapRange;
        private readonly Dictionary<StatisticLevel, IStatistics> statistics = new Dictionary<StatisticLevel, IStatistics>();
        private SampleMode sampleMode;

        public ParameterController(IParameter parameter, ParameterModel model, AtlasColor color, bool isSynchronisedFromWorkbook,
            IPdaService pdaService)
        {
            this.pdaService = pdaService;
            Parameter = parameter;
            Model = model;
            IsSynchronisedFromWorkbook = isSynchronisedFromWorkbook;
            // A colour already stored in the model wins over the one passed in, so a restored
            // display keeps its colour.
            if (!model.Values.ContainsKey(nameof(Color)))
            {
                model.SetValue(nameof(Color), color);
            }

            // Goes through the setter so the data access is fetched; this needs pdaService and
            // Parameter to be assigned first. No handlers can be attached yet, so no events reach
            // anyone.
            CompositeSessionKey = parameter.CompositeSessionKey;
        }

        public event EventHandler Disposed;

        public event EventHandler<ValueChangedEventArgs<bool>> IsSelectedChanged;

        public event EventHandler<ValueChangedEventArgs<bool>> IsPrimaryChanged;

        public event EventHandler<ValueChangedEventArgs<string>> NameChanged;

        public event EventHandler<ValueChangedEventArgs<string>> DisplayNameChanged;

        public event EventHandler<ValueChangedEventArgs<string>> UnitsChanged;

        public event EventHandler<ValueChangedEventArgs<bool>> ShowCriticalLimitsChanged;

        public event EventHandler<ValueChangedEventArgs<bool>> ShowWarningLimitsChanged;

        public event EventHandler DataResultChanged;

        public event EventHandler<ValueChangedEventArgs<AtlasColor>> ColorChanged;

        public event EventHandler<ValueChangedEventArgs<string>> FormatStringChanged;

        public event EventHandler<IsAvailableChangedEventArgs> IsAvailableChanged;

        public event EventHandler<ParameterStatisticDataRequestCompleteEventArgs> StatisticDataRequestComplete;

        public event EventHandler<IEosStatistic> EosStatisticRequestComplete;

        public event EventHandler<ValueChangedEventArgs<bool>> IsHiddenChanged;

        public event EventHandler<ValueChangedEventArgs<bool>> ShowUnitsChanged;

        public event EventHandler SampleDataResultChanged;

        public event EventHandler<ValueChangedEventArgs<bool>> WeightedStatisticsChanged;

        public event EventHandler UnderlyingDataSourceChanged;

        public event EventHandler<PropertyChangedEventArgs> ModelPropertyChanged;

        public event EventHandler<ValueChangedEventArgs<SampleMode>> SampleModeChanged;

        public event EventHandler<ValueChangedEventArgs<int>> DistributionMinimumChanged;

        public event EventHandler<ValueChangedEventArgs<int>> DistributionMaximumChanged;

        public event EventHandler<ValueChangedEventArgs<FilterType>> FilterTypeChanged;

        public event EventHandler<ValueChangedEventArgs<TrendType>> TrendTypeChanged;

        public event EventHandler<ValueChangedEventArgs<bool>> IsDifferenceChanged;

        public event EventHandler<ValueChangedEventArgs<bool>> ClipTraceChanged;

        public event EventHandler<ValueChangedEventArgs<string>> AdditionalMarkersChanged;

        public event EventHandler<ValueChangedEventArgs<bool>> InterpolateBetweenSamplesChanged;

        public event EventHandler<ValueChangedEventArgs<ParameterYScaleMode>> YScaleModeChanged;

        public event EventHandler<StatisticLevelEventArgs> StatisticValuesChanged;

        public event EventHandler<ValueChangedEventArgs<double>> DisplayMinimumChanged;

        public event EventHandler<ValueChangedEventArgs<double>> DisplayMaximumChanged;

        public event EventHandler<ValueChangedEventArgs<double>> WarningMinimumChanged;

        public event EventHandler<ValueChangedEventArgs<double>> WarningMaximumChanged;

        public event EventHandler<ValueChangedEventArgs<double>> CriticalMinimumChanged;

        public event EventHandler<ValueChangedEventArgs<double>> CriticalMaximumChanged;

        public IParameter Parameter { get; private set; }

        public ParameterModel Model { get; }

        public string Identifier => Parameter.Identifier;

        public string DataAccessIdentifier => Parameter.Identifier;

        public Guid InstanceIdentifier => Model.Guid;

        public Guid ParentInstanceIdentifier { get; internal set; }

        /// <summary>
        /// The composite session read from; a new key takes that session's data access for the parameter.
        /// </summary>
        public CompositeSessionKey CompositeSessionKey
        {
            get => compositeSessionKey;
            set
            {
                // Read before the swap so that a change of availability can be told; both events
                // are raised outside pdaLock.
                var wasAvailable = IsAvailable;
                lock (pdaLock)
                {
                    compositeSessionKey = value;
                    pda = pdaService.GetCompositePda(value, Parameter.Identifier);
                }

                UnderlyingDataSourceChanged?.Invoke(this, EventArgs.Empty);
                if (wasAvailable != IsAvailable)
                {
                    IsAvailableChanged?.Invoke(this, new IsAvailableChangedEventArgs(IsAvailable));
                }
            }
        }

        public bool IsAvailable => pda != null;

        /// <summary>
        /// 1e9 divided by the maximum frequency, truncated: 100 gives 10,000,000 and 3 gives
        /// 333,333,333. A frequency of zero or less gives 0.
        /// </summary>
        public long Interval => Parameter.MaximumFrequency > 0 ? (long)(1e9 / Parameter.MaximumFrequency) : 0;

        public SampleMode SampleMode
        {
            get => sampleMode;
            set
            {
                var oldValue = sampleMode;
                if (oldValue != value)
                {
                    sampleMode = value;
                    SampleModeChanged?.Invoke(this, new ValueChangedEventArgs<SampleMode>(InstanceIdentifier, oldValue, value));
                }
            }
        }

        public string ApplicationName => Parameter.ApplicationName;

        public string Name => Parameter.Name;

        public string FullDescription => Parameter.Description;

        public string DataType => Parameter.DataType;

        public string DataSource => Parameter.DataSource;

        public string DataBitMask => Parameter.DataBitMask;

        public string ErrorBitMask => Parameter.ErrorBitMask;

        public bool IsFunction => Parameter.IsFunction;

        public string Units => Parameter.Units;

        public bool IsSynchronisedFromWorkbook { get; }

        /// <summary>
        /// Set by the parameter set as its first controller changes.
        /// </summary>
        public bool IsPrimary
        {
            get => isPrimary;
            internal set
            {
                if (isPrimary != value)
                {
                    isPrimary = value;
                    // !value is the old value only because the guard ensures a change.
                    IsPrimaryChanged?.Invoke(this, new ValueChangedEventArgs<bool>(InstanceIdentifier, !value, value));
                }
            }
        }

        public IConversion Conversion => Parameter.Conversion;

        public bool IsSelected
        {
            get => isSelected;
            set
            {
                if (isSelected != value)
                {
                    isSelected = value;
                    IsSelectedChanged?.Invoke(this, new ValueChangedEventArgs<bool>(!value, value));
                }
            }
        }

        public string DisplayName
        {
            get => Model.GetValue(nameof(DisplayName), Parameter.Name);
            set => SetModelValue(DisplayName, value, DisplayNameChanged);
        }

        public string FormatString
        {
            get => Model.GetValue(nameof(FormatString), Parameter.FormatString);
            set => SetModelValue(FormatString, value, FormatStringChanged);
        }

        public AtlasColor Color
        {
            get => Model.GetValue(nameof(Color), AtlasColor.Default);
            set => SetModelValue(Color, value, ColorChanged);
        }

        public double DisplayMinimum
        {
            get => Model.GetValue(nameof(DisplayMinimum), Parameter.Minimum);
            set => SetModelValue(DisplayMinimum, value, DisplayMinimumChanged);
        }

        public double DisplayMaximum
        {
            get => Model.GetValue(nameof(DisplayMaximum), Parameter.Maximum);
            set => SetModelValue(DisplayMaximum, value, DisplayMaximumChanged);
        }

        public double WarningMinimum
        {
            get => Model.GetValue(nameof(WarningMinimum), Parameter.Minimum);
            set => SetModelValue(WarningMinimum, value, WarningMinimumChanged);
        }

        public double WarningMaximum
        {
            get => Model.GetValue(nameof(WarningMaximum), Parameter.Maximum);
            set => SetModelValue(WarningMaximum, value, WarningMaximumChanged);
        }

        public double CriticalMinimum
        {
            get => Model.GetValue(nameof(CriticalMinimum), Parameter.Minimum);
            set => SetModelValue(CriticalMinimum, value, CriticalMinimumChanged);
        }

        public double CriticalMaximum
        {
            get => Model.GetValue(nameof(CriticalMaximum), Parameter.Maximum);
            set => SetModelValue(CriticalMaximum, value, CriticalMaximumChanged);
        }

        public bool ShowWarningLimits
        {
            get => Model.GetValue(nameof(ShowWarningLimits), false);
            set => SetModelValue(ShowWarningLimits, value, ShowWarningLimitsChanged);
        }

        public bool ShowCriticalLimits
        {
            get => Model.GetValue(nameof(ShowCriticalLimits), false);
            set => SetModelValue(ShowCriticalLimits, value, ShowCriticalLimitsChanged);
        }

        public bool ShowUnits
        {
            get => Model.GetValue(nameof(ShowUnits), true);
            set => SetModelValue(ShowUnits, value, ShowUnitsChanged);
        }

        public bool IsHidden
        {
            get => Model.GetValue(nameof(IsHidden), false);
            set => SetModelValue(IsHidden, value, IsHiddenChanged);
        }

        public bool WeightedStatistics
        {
            get => Model.GetValue(nameof(WeightedStatistics), false);
            set => SetModelValue(WeightedStatistics, value, WeightedStatisticsChanged);
        }

        public bool InterpolateBetweenSamples
        {
            get => Model.GetValue(nameof(InterpolateBetweenSamples), false);
            set => SetModelValue(InterpolateBetweenSamples, value, InterpolateBetweenSamplesChanged);
        }

        public double SampleValueOffset
        {
            get => Model.GetValue(nameof(SampleValueOffset), 0d);
            // No event of its own; only ModelPropertyChanged is raised.
            set => SetModelValue(SampleValueOffset, value, null);
        }

        /// <summary>
        /// The parameter's band on the display: the whole height (0 to 100) until set.
        /// </summary>
        public int DistributionMinimum
        {
            get => Model.GetValue(nameof(DistributionMinimum), 0);
            set => SetModelValue(DistributionMinimum, value, DistributionMinimumChanged);
        }

        public int DistributionMaximum
        {
            get => Model.GetValue(nameof(DistributionMaximum), 100);
            set => SetModelValue(DistributionMaximum, value, DistributionMaximumChanged);
        }

        /// <summary>
        /// There is no setter; the value is stored only through SetValue under this name.
        /// </summary>
        public double FilterFrequency => Model.GetValue(nameof(FilterFrequency), 0d);

        public FilterType FilterType
        {
            get => Model.GetValue(nameof(FilterType), FilterType.None);
            set => SetModelValue(FilterType, value, FilterTypeChanged);
        }

        public TrendType TrendType
        {
            get => Model.GetValue(nameof(TrendType), TrendType.None);
            set => SetModelValue(TrendType, value, TrendTypeChanged);
        }

        public bool IsDifference
        {
            get => Model.GetValue(nameof(IsDifference), false);
            set => SetModelValue(IsDifference, value, IsDifferenceChanged);
        }

        public bool ClipTrace
        {
            get => Model.GetValue(nameof(ClipTrace), false);
            set => SetModelValue(ClipTrace, value, ClipTraceChanged);
        }

        public string AdditionalMarkers
        {
            get => Model.GetValue(nameof(AdditionalMarkers), string.Empty);
            set => SetModelValue(AdditionalMarkers, value, AdditionalMarkersChanged);
        }

        public ParameterYScaleMode YScaleMode
        {
            get => Model.GetValue(nameof(YScaleMode), ParameterYScaleMode.Automatic);
            set => SetModelValue(YScaleMode, value, YScaleModeChanged);
        }

        /// <summary>
        /// A copy of the statistics last read at each level.
        /// </summary>
        public IReadOnlyDictionary<StatisticLevel, IStatistics> Statistics
        {
            get
            {
                lock (statistics)
                {
                    // A copy is taken under the lock so callers can enumerate it while
                    // SetStatistics runs on another thread.
                    return new Dictionary<StatisticLevel, IStatistics>(statistics);
                }
            }
        }

        public IXAxisMappingInstance AxisMappingInstance { get; set; }

        public long Point { get; set; }

        public long Start { get; set; }

        public long End { get; set; }

        public string FormattedName => DisplayName;

        /// <summary>
        /// The value at or before Point; empty when there is no valid sample there.
        /// </summary>
        public string FormattedValue => TryGetSampleDataValue(SampleDirection.Previous, Point, false, out var value) ? FormatValue(value) : string.Empty;

        /// <summary>
        /// The range statistics are taken over; a range of some length reads them (StatisticDataRequestComplete follows).
        /// </summary>
        public IDataRange StatisticsRequestLapRange
        {
            get => statisticsRequestLapRange;
            set
            {
                statisticsRequestLapRange = value;
                // A null or empty range is stored but triggers no read. Each range that has a
                // length starts a read of its own.
                if (value != null && value.Length > 0)
                {
                    Task.Run(() => RequestStatistics(value));
                }
            }
        }

        public bool TryGetSampleDataValue(SampleDirection sampleDirection, long time, bool isLive, out double value)
        {
            var values = ReadSampleAt(sampleDirection, time);
            value = values != null ? values.Data[0] : double.NaN;
            return values != null;
        }

        /// <summary>
        /// The time of the sample after the point (Next) or at or before it (Previous).
        /// </summary>
        public long TryGetNextSampleTimestamp(SampleDirection sampleDirection, bool isLive)
        {
            // With Next, Point + 1 is used so a sample lying exactly at Point is skipped.
            // long.MaxValue means no sample.
            var values = ReadSampleAt(sampleDirection, sampleDirection == SampleDirection.Next ? Point + 1 : Point);
            return values?.Timestamp[0] ?? long.MaxValue;
        }

        public ISampleDataResult TryGetSampleInDataRequestRange(SampleDirection sampleDirection, bool isLive)
        {
            var values = ReadSampleAt(sampleDirection, Point);
            // The range test applies only when End > Start; otherwise any found sample is
            // accepted.
            if (values == null || (End > Start && (values.Timestamp[0] < Start || values.Timestamp[0] > End)))
            {
                return null;
            }

            return new ParameterDataResult(values, null, null);
        }

        /// <summary>
        /// Reads the samples over Start..End on the thread pool (SampleDataResultChanged follows); while the parameter is
        /// not in its session the request is held until <see cref="ResumeDataRetrieval"/>.
        /// </summary>
        /// <returns>The identity of the request, named by the result's Request.</returns>
        public Guid RefreshSampleData()
        {
            var requestId = Guid.NewGuid();
            // The id is returned even while the request is held, so the eventual result still
            // carries the id the caller holds.
            if (!IsAvailable)
            {
                lock (heldRequests)
                {
                    heldRequests.Add(requestId);
                }

                return requestId;
            }

            Task.Run(() => ReadSampleData(requestId));
            return requestId;
        }

        /// <summary>
        /// Runs the requests held while the parameter was not in its session, once it is (its session's data access is
        /// taken again).
        /// </summary>
        public void ResumeDataRetrieval()
        {
            List<Guid> held;
            lock (heldRequests)
            {
                if (heldRequests.Count == 0)
                {
                    return;
                }

                // Assigning the key to itself fetches the data access again. It raises
                // UnderlyingDataSourceChanged, and IsAvailableChanged if availability changed,
                // while heldRequests is locked.
                CompositeSessionKey = compositeSessionKey;
                // Still not in the session: the requests stay held for a later call.
                if (!IsAvailable)
                {
                    return;
                }

                // Copying and clearing under one lock means a request held at the same moment is
                // either in this batch or stays held, never lost or run twice.
                held = heldRequests.ToList();
                heldRequests.Clear();
            }

            // The held requests run one after another on a single pool thread, in the order they
            // were held.
            Task.Run(() => held.ForEach(ReadSampleData));
        }

        /// <summary>
        /// Points the controller at the parameter (its composite session's data access), in the colour.
        /// </summary>
        public void SynchroniseParameter(IParameter parameter, AtlasColor color)
        {
            // Parameter must be set before the key, because the key's setter fetches data access
            // by Parameter.Identifier.
            Parameter = parameter;
            Color = color;
            CompositeSessionKey = parameter.CompositeSessionKey;
        }

        /// <summary>
        /// Reads the samples over Start..End as the result of the request, then announces it.
        /// </summary>
        internal void ReadSampleData(Guid requestId)
        {
            ReadSampleData(requestId, 0, 0, DataRequestFlags.None, 0);
        }

        /// <summary>
        /// Reads sampleCount values, one at the start of each of the equal intervals Start..End divides into (the samples
        /// as stored when sampleCount is below 2), as the result of the request, which names the x-axis interval the values
        /// stand for, its flags and how many values the data already read move along; then announces it.
        /// </summary>
        internal void ReadSampleData(Guid requestId, int sampleCount, double desiredInterval, DataRequestFlags flags, int partialSampleToAdvance)
        {
            ParameterValues values;
            if (sampleCount > 1)
            {
                // The end is pulled back by one interval so the values sit at interval starts. For
                // Start 0, End 1000 and 4 values this gives 750, step 250, times 0, 250, 500, 750.
                values = ReadValues(Start, End - (End - Start) / sampleCount, sampleCount);
            }
            else
            {
                lock (pdaLock)
                {
                    // With no data access, values stays null, and result readers then get null.
                    values = pda?.GetSamples(DerivedValueNotation.ValueNotation, Start, End);
                }
            }

            // This waits while a caller still holds a result from GetResultLocked. The events are
            // raised after Release because handlers calling GetSampleDataResultLocked would
            // otherwise block on the non-reentrant semaphore.
            resultLock.Wait();
            sampleValues = values;
            // Start and End are read again here rather than captured with the read.
            sampleRequest = new DataRequest(requestId, new DataRange(Start, End), this, desiredInterval, flags, partialSampleToAdvance);
            resultLock.Release();
            SampleDataResultChanged?.Invoke(this, EventArgs.Empty);
            DataResultChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// The samples the last <see cref="RefreshSampleData"/> read; null when none were read.
        /// </summary>
        public ISampleDataResult GetSampleDataResultLocked()
        {
            // A non-null result keeps resultLock taken until the release callback given to
            // ParameterDataResult runs; until then ReadSampleData blocks.
            return GetResultLocked();
        }

        public IDataResult GetDataResultLocked()
        {
            return GetResultLocked();
        }

        public void SetValue(string name, object value)
        {
            Model.SetValue(name, value);
            ModelPropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }

        public T GetValue<T>(string name, T defaultValue)
        {
            return Model.GetValue(name, defaultValue);
        }

        public T GetValue<T>(string name)
        {
            return Model.GetValue<T>(name);
        }

        /// <summary>
        /// The value's text of a text conversion, else the value in the parameter's format (SQL Race's C-style format
        /// strings, else a .NET format).
        /// </summary>
        public string FormatValue(double value)
        {
            // A text conversion's lookup takes precedence; numeric formatting applies only when it
            // finds no text.
            if (Parameter.Conversion is ITextConversion textConversion && textConversion.TryLookupText(value, out var text))
            {
                return text;
            }

            var formatString = FormatString;
            if (CStyleStringFormatting.IsCStyleFormatstring(formatString))
            {
                // Surrounding whitespace is trimmed, such as padding from a width in the format.
                return CStyleStringFormatting.CStyleFormat(formatString, value).Trim();
            }

            return string.IsNullOrEmpty(formatString) ? value.ToString(CultureInfo.CurrentCulture) : value.ToString(formatString, CultureInfo.CurrentCulture);
        }

        public string FormatValue(object value)
        {
            return value is IConvertible convertible && !(value is string)
                ? FormatValue(convertible.ToDouble(CultureInfo.InvariantCulture))
                : Convert.ToString(value, CultureInfo.CurrentCulture);
        }

        public void Dispose()
        {
            Disposed?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// The samples between the times; null when the parameter is not in its session.
        /// </summary>
        internal ParameterDataResult ReadSamples(long start, long end)
        {
            lock (pdaLock)
            {
                return pda == null ? null : new ParameterDataResult(pda.GetSamples(DerivedValueNotation.ValueNotation, start, end), null, null);
            }
        }

        /// <summary>
        /// The number of values, evenly spaced from start to end, in the controller's sample mode; null when the parameter
        /// is not in its session.
        /// </summary>
        internal ParameterDataResult ReadData(long start, long end, int sampleCount)
        {
            var values = ReadValues(start, end, sampleCount);
            return values == null ? null : new ParameterDataResult(values, null, null);
        }

        private ParameterValues ReadValues(long start, long end, int sampleCount)
        {
            // A count of 1 or less gives step 0. Integer division truncates: 0..1000 with 4 values
            // gives 333, so the last time is 999, not 1000.
            var increment = sampleCount > 1 ? (end - start) / (sampleCount - 1) : 0;
            double[] data;
            DataStatusType[] status;
            lock (pdaLock)
            {
                if (pda == null)
                {
                    return null;
                }

                // The increment, position and read form one positioned sequence on the shared data
                // access, and must stay together under pdaLock.
                pda.SetSampleIncrement(increment);
                pda.GoTo(start);
                pda.GetNextData(sampleCount, SampleMode, InterpolateBetweenSamples, out data, out status);
            }

            var values = new ParameterValues();
            // Timestamps are computed from start and the increment, not read. data.Length may be
            // less than sampleCount, and only that many are kept.
            values.AssignData(data.Length, data, data.Select((_, i) => start + i * increment).ToArray(), status);
            values.SampleCount = data.Length;
            return values;
        }

        /// <summary>
        /// The value at or before each time (NaN, with no sample status, where there is none); a value held from a
        /// sample before the time is marked <see cref="DataStatusType.DataOld"/>.
        /// </summary>
        internal ParameterDataResult ReadValuesAt(long[] times)
        {
            var data = new double[times.Length];
            var status = new DataStatusType[times.Length];
            for (var i = 0; i < times.Length; i++)
            {
                var sample = ReadSampleAt(SampleDirection.Previous, times[i]);
                data[i] = sample?.Data[0] ?? double.NaN;
                // Without a sample, the status is the enum default and the value is NaN.
                status[i] = sample?.DataStatus[0] ?? default;
                // A sample earlier than the asked time means the value was held over from it.
                if (sample != null && sample.Timestamp[0] < times[i])
                {
                    status[i] = DataStatusType.DataOld;
                }
            }

            var values = new ParameterValues();
            values.AssignData(times.Length, data, times, status);
            values.SampleCount = times.Length;
            return new ParameterDataResult(values, null, null);
        }

        private ParameterDataResult GetResultLocked()
        {
            resultLock.Wait();
            if (sampleValues == null)
            {
                // Released here because no result carries the release callback.
                resultLock.Release();
                return null;
            }

            // The lock stays taken until the result's release callback runs, so sampleValues
            // cannot be replaced while it is read.
            return new ParameterDataResult(sampleValues, sampleRequest, () => resultLock.Release());
        }

        /// <summary>
        /// The valid sample at or before the time (Previous), or after it (Next); null when there is none.
        /// </summary>
        private ParameterValues ReadSampleAt(SampleDirection sampleDirection, long time)
        {
            ParameterValues values;
            lock (pdaLock)
            {
                if (pda == null)
                {
                    return null;
                }

                pda.GoTo(time);
                values = sampleDirection == SampleDirection.Previous ? pda.GetPreviousSamples(1) : pda.GetNextSamples(1);
            }

            // Only values with the Sample flag count; any other status is treated as no sample.
            return values.SampleCount > 0 && (values.DataStatus[0] & DataStatusType.Sample) != 0 ? values : null;
        }

        private void RequestStatistics(IDataRange range)
        {
            // This local shadows the statistics field; that field is not touched here.
            var statistics = ReadStatistics(range);
            if (statistics == null)
            {
                return;
            }

            OnStatisticDataRequestComplete(statistics, statistics.Lap);
        }

        /// <summary>
        /// The statistics of the parameter over the range; null when the parameter is not in its session.
        /// </summary>
        internal ParameterStatistics ReadStatistics(IDataRange range)
        {
            lock (pdaLock)
            {
                // Read under pdaLock because the statistics read uses the shared, positioned data
                // access.
                return pda == null ? null : ParameterStatistics.Read(pda, range, WeightedStatistics);
            }
        }

        /// <summary>
        /// Tells the statistics read for the lap (null: for another range); the statistics controller's refreshes end here.
        /// </summary>
        internal void OnStatisticDataRequestComplete(IParameterStatistics statistics, ILap lap)
        {
            StatisticDataRequestComplete?.Invoke(this, new ParameterStatisticDataRequestCompleteEventArgs(statistics, lap));
        }

        /// <summary>
        /// Keeps the statistics read at the level (null: forgets them) and tells StatisticValuesChanged.
        /// </summary>
        internal void SetStatistics(StatisticLevel statisticLevel, IStatistics levelStatistics)
        {
            lock (statistics)
            {
                if (levelStatistics == null)
                {
                    statistics.Remove(statisticLevel);
                }
                else
                {
                    statistics[statisticLevel] = levelStatistics;
                }
            }

            // Raised outside the lock so handlers reading Statistics do not contend with it.
            StatisticValuesChanged?.Invoke(this, new StatisticLevelEventArgs(statisticLevel));
        }

        internal void OnEosStatisticRequestComplete(IEosStatistic eosStatistic)
        {
            EosStatisticRequestComplete?.Invoke(this, eosStatistic);
        }

        /// <summary>
        /// name comes from CallerMemberName, so this must be called from the setter of the property
        /// whose getter uses that same nameof key; called from elsewhere, it would store under the
        /// wrong key.
        /// </summary>
        private void SetModelValue<T>(T currentValue, T value, EventHandler<ValueChangedEventArgs<T>> changed,
            [System.Runtime.CompilerServices.CallerMemberName] string name = null)
        {
            // object.Equals boxes the values; for doubles NaN equals NaN, so setting NaN twice
            // raises nothing.
            if (Equals(currentValue, value))
            {
                return;
            }

            Model.SetValue(name, value);
            // The typed event comes before ModelPropertyChanged, and both come after the model
            // holds the new value.
            changed?.Invoke(this, new ValueChangedEventArgs<T>(InstanceIdentifier, currentValue, value));
            ModelPropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
    }
}
