using System;
using System.ComponentModel;
using SELNEVO.Core;
using ZenteRix.Api.Core;
using ZenteRix.Api.Data.Request;
using ZenteRix.Api.Model;

namespace ZenteRix.Api.Data.Parameters
{
    /// <summary>
    /// A parameter as a display shows it: its source parameter and the display's settings for it.
    /// </summary>
    public interface IParameterController : IDisposable
    {
        /// <summary>
        /// The identifier of the parameter.
        /// </summary>
        string Identifier { get; }

        /// <summary>
        /// The key of the composite session the controller reads from.
        /// </summary>
        CompositeSessionKey CompositeSessionKey { get; }

        /// <summary>
        /// The parameter's sample interval (ns); 0 when it has none.
        /// </summary>
        long Interval { get; }

        event EventHandler IsSelectedChanged;

        SampleMode SampleMode { get; set; }

        /// <summary>
        /// Stores a named value in the parameter's model.
        /// </summary>
        void SetValue(string name, object value);

        /// <summary>
        /// The latest sample data, locked until the caller unlocks it.
        /// </summary>
        ISampleDataResult GetSampleDataResultLocked();

        IParameter Parameter { get; }

        /// <summary>
        /// The parameter's stored settings on the display.
        /// </summary>
        ParameterModel Model { get; }

        bool IsSelected { get; set; }

        string Name { get; }

        string FullDescription { get; }

        string Units { get; }

        string FormatString { get; set; }

        string DataType { get; }

        string DataSource { get; }

        string DataBitMask { get; }

        string ErrorBitMask { get; }

        double DisplayMinimum { get; set; }

        double DisplayMaximum { get; set; }

        double WarningMinimum { get; set; }

        double WarningMaximum { get; set; }

        double CriticalMinimum { get; set; }

        double CriticalMaximum { get; set; }

        bool ShowWarningLimits { get; set; }

        bool ShowCriticalLimits { get; set; }

        string DisplayName { get; set; }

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

        bool InterpolateBetweenSamples { get; }

        ParameterYScaleMode YScaleMode { get; }
    }
}
