using System;
using System.Collections.Generic;
using System.ComponentModel;
using SELNEVO.Core;
using ZenteRix.Api.AxisMapping;
using ZenteRix.Api.Core;
using ZenteRix.Api.Data.Request;
using ZenteRix.Api.Model;

namespace ZenteRix.Api.Data.Parameters
{
    /// <summary>
    /// A parameter as a display shows it: its source parameter and the display's settings for it.
    /// </summary>
    public interface IParameterController : IParameterControllerProperties, IDisposable, INotifyOfDisposal
    {
        /// <summary>
        /// The identifier of the parameter.
        /// </summary>
        string Identifier { get; }

        /// <summary>
        /// The key of the composite session the controller reads from.
        /// </summary>
        CompositeSessionKey CompositeSessionKey { get; set; }

        /// <summary>
        /// The parameter's sample interval (ns); 0 when it has none.
        /// </summary>
        long Interval { get; }

        event EventHandler<ValueChangedEventArgs<bool>> IsSelectedChanged;

        /// <summary>
        /// True for the parameter controller that leads its parameter set (the first of the set).
        /// </summary>
        bool IsPrimary { get; }

        event EventHandler<ValueChangedEventArgs<bool>> IsPrimaryChanged;

        /// <summary>
        /// The conversion of the parameter's values (a text conversion names values).
        /// </summary>
        IConversion Conversion { get; }

        /// <summary>
        /// The instance identifier of the parameter set controller the controller belongs to.
        /// </summary>
        Guid ParentInstanceIdentifier { get; }

        event EventHandler<ValueChangedEventArgs<string>> NameChanged;

        event EventHandler<ValueChangedEventArgs<string>> DisplayNameChanged;

        event EventHandler<ValueChangedEventArgs<string>> UnitsChanged;

        event EventHandler<ValueChangedEventArgs<bool>> ShowCriticalLimitsChanged;

        event EventHandler<ValueChangedEventArgs<bool>> ShowWarningLimitsChanged;

        event EventHandler<ValueChangedEventArgs<SampleMode>> SampleModeChanged;

        /// <summary>
        /// Raised when new sample data was read.
        /// </summary>
        event EventHandler DataResultChanged;

        /// <summary>
        /// The value of the sample next to the time in the direction; false when there is none.
        /// </summary>
        bool TryGetSampleDataValue(SampleDirection sampleDirection, long time, bool isLive, out double value);

        /// <summary>
        /// Stores a named value in the parameter's model.
        /// </summary>
        void SetValue(string name, object value);

        /// <summary>
        /// The named value stored in the parameter's model, else the default.
        /// </summary>
        T GetValue<T>(string name, T defaultValue);

        /// <summary>
        /// The named value stored in the parameter's model; the default of <typeparamref name="T"/> when there is none.
        /// </summary>
        T GetValue<T>(string name);

        /// <summary>
        /// The latest sample data, locked until the caller unlocks it.
        /// </summary>
        ISampleDataResult GetSampleDataResultLocked();

        /// <summary>
        /// The latest data result, locked until the caller unlocks it; null when there is none.
        /// </summary>
        IDataResult GetDataResultLocked();

        IParameter Parameter { get; }

        /// <summary>
        /// The parameter's stored settings on the display.
        /// </summary>
        ParameterModel Model { get; }

        bool IsSelected { get; set; }

        string Name { get; }

        string FullDescription { get; }

        string FormatString { get; set; }

        string DataType { get; }

        string DataSource { get; }

        string DataBitMask { get; }

        string ErrorBitMask { get; }

        AtlasColor Color { get; set; }

        Guid InstanceIdentifier { get; }

        bool IsAvailable { get; }

        bool IsFunction { get; }

        /// <summary>
        /// The time (ns) of the value shown.
        /// </summary>
        long Point { get; set; }

        /// <summary>
        /// The range the parameter's statistics are taken over.
        /// </summary>
        IDataRange StatisticsRequestLapRange { get; set; }

        event EventHandler<ValueChangedEventArgs<AtlasColor>> ColorChanged;

        event EventHandler<ValueChangedEventArgs<string>> FormatStringChanged;

        event EventHandler<IsAvailableChangedEventArgs> IsAvailableChanged;

        event EventHandler<ParameterStatisticDataRequestCompleteEventArgs> StatisticDataRequestComplete;

        /// <summary>
        /// The parameter's end-of-straight value of a lap was read.
        /// </summary>
        event EventHandler<IEosStatistic> EosStatisticRequestComplete;

        /// <summary>
        /// Whether the parameter is hidden on the display.
        /// </summary>
        event EventHandler<ValueChangedEventArgs<bool>> IsHiddenChanged;

        /// <summary>
        /// Whether the parameter's settings were taken from the workbook (a restored display).
        /// </summary>
        bool IsSynchronisedFromWorkbook { get; }

        /// <summary>
        /// Whether the display shows the parameter's units.
        /// </summary>
        bool ShowUnits { get; set; }

        event EventHandler<ValueChangedEventArgs<bool>> ShowUnitsChanged;

        /// <summary>
        /// The x-axis mapping the parameter's samples are read against.
        /// </summary>
        IXAxisMappingInstance AxisMappingInstance { get; set; }

        /// <summary>
        /// Raised when the parameter's latest sample data result changed.
        /// </summary>
        event EventHandler SampleDataResultChanged;

        /// <summary>
        /// The time range (ns) <see cref="RefreshSampleData"/> reads.
        /// </summary>
        long Start { get; set; }

        long End { get; set; }

        /// <summary>
        /// Reads the parameter's samples over Start..End into the result <see cref="GetSampleDataResultLocked"/> gives
        /// (SampleDataResultChanged follows).
        /// </summary>
        /// <returns>The identity of the data request (named again by the result's Request).</returns>
        Guid RefreshSampleData();

        /// <summary>
        /// Lets the parameter's data requests run again after they were held.
        /// </summary>
        void ResumeDataRetrieval();

        /// <summary>
        /// The identifier the parameter's data are read under.
        /// </summary>
        string DataAccessIdentifier { get; }

        /// <summary>
        /// Points the controller at the parameter (of a newly loaded session), in the colour given.
        /// </summary>
        void SynchroniseParameter(IParameter parameter, AtlasColor color);

        /// <summary>
        /// Whether the parameter's statistics are weighted by the time each sample holds.
        /// </summary>
        bool WeightedStatistics { get; set; }

        event EventHandler<ValueChangedEventArgs<bool>> WeightedStatisticsChanged;

        event EventHandler UnderlyingDataSourceChanged;

        event EventHandler<PropertyChangedEventArgs> ModelPropertyChanged;

        event EventHandler<ValueChangedEventArgs<double>> DisplayMinimumChanged;

        event EventHandler<ValueChangedEventArgs<double>> DisplayMaximumChanged;

        event EventHandler<ValueChangedEventArgs<double>> WarningMinimumChanged;

        event EventHandler<ValueChangedEventArgs<double>> WarningMaximumChanged;

        event EventHandler<ValueChangedEventArgs<double>> CriticalMinimumChanged;

        event EventHandler<ValueChangedEventArgs<double>> CriticalMaximumChanged;

        /// <summary>
        /// The value as text in the parameter's format.
        /// </summary>
        string FormatValue(double value);

        /// <summary>
        /// A number as <see cref="FormatValue(double)"/>; any other value as its text.
        /// </summary>
        string FormatValue(object value);

        /// <summary>
        /// The sample next to the point in the data request's range, in the direction.
        /// </summary>
        ISampleDataResult TryGetSampleInDataRequestRange(SampleDirection sampleDirection, bool isLive);

        /// <summary>
        /// The bottom of the parameter's band on the display, in percent of its height.
        /// </summary>
        int DistributionMinimum { get; set; }

        /// <summary>
        /// The top of the parameter's band on the display, in percent of its height.
        /// </summary>
        int DistributionMaximum { get; set; }

        event EventHandler<ValueChangedEventArgs<int>> DistributionMinimumChanged;

        event EventHandler<ValueChangedEventArgs<int>> DistributionMaximumChanged;

        double FilterFrequency { get; }

        FilterType FilterType { get; }

        event EventHandler<ValueChangedEventArgs<FilterType>> FilterTypeChanged;

        /// <summary>
        /// The trend the trace shows in place of the samples.
        /// </summary>
        TrendType TrendType { get; set; }

        event EventHandler<ValueChangedEventArgs<TrendType>> TrendTypeChanged;

        /// <summary>
        /// Whether the trace shows the parameter's difference from the primary session's.
        /// </summary>
        bool IsDifference { get; set; }

        event EventHandler<ValueChangedEventArgs<bool>> IsDifferenceChanged;

        /// <summary>
        /// Whether the trace is clipped to the parameter's band.
        /// </summary>
        bool ClipTrace { get; set; }

        event EventHandler<ValueChangedEventArgs<bool>> ClipTraceChanged;

        /// <summary>
        /// Values (comma separated) the display marks on the parameter's axis.
        /// </summary>
        string AdditionalMarkers { get; set; }

        event EventHandler<ValueChangedEventArgs<string>> AdditionalMarkersChanged;

        bool InterpolateBetweenSamples { get; set; }

        event EventHandler<ValueChangedEventArgs<bool>> InterpolateBetweenSamplesChanged;

        /// <summary>
        /// The parameter's name as the display shows it (with its set's alias when it has one).
        /// </summary>
        string FormattedName { get; }

        /// <summary>
        /// The parameter's value at its point, in its format.
        /// </summary>
        string FormattedValue { get; }

        /// <summary>
        /// Whether the display hides the parameter.
        /// </summary>
        bool IsHidden { get; set; }

        /// <summary>
        /// The offset added to the parameter's sample values.
        /// </summary>
        double SampleValueOffset { get; set; }

        ParameterYScaleMode YScaleMode { get; set; }

        event EventHandler<ValueChangedEventArgs<ParameterYScaleMode>> YScaleModeChanged;

        /// <summary>
        /// The name of the application the parameter belongs to.
        /// </summary>
        string ApplicationName { get; }

        /// <summary>
        /// The parameter's statistics at each statistic level it was registered for, as last read.
        /// </summary>
        IReadOnlyDictionary<StatisticLevel, IStatistics> Statistics { get; }

        /// <summary>
        /// Raised when the statistics of a level were read again.
        /// </summary>
        event EventHandler<StatisticLevelEventArgs> StatisticValuesChanged;

        /// <summary>
        /// The time of the parameter's next sample from its point in the direction; long.MaxValue when there is none.
        /// </summary>
        long TryGetNextSampleTimestamp(SampleDirection sampleDirection, bool isLive);
    }
}
