using System;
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

        SampleMode SampleMode { get; set; }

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

        event PropertyChangedEventHandler ModelPropertyChanged;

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
        /// The sample next to the point in the data request's range, in the direction.
        /// </summary>
        ISampleDataResult TryGetSampleInDataRequestRange(SampleDirection sampleDirection, bool isLive);

        double? DistributionMinimum { get; }

        double? DistributionMaximum { get; }

        double FilterFrequency { get; }

        FilterType FilterType { get; }

        bool InterpolateBetweenSamples { get; set; }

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

        ParameterYScaleMode YScaleMode { get; }
    }
}
