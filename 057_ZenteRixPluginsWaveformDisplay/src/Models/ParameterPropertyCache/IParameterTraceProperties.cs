using System;
using ZenteRix.Api.Core;
using ZenteRix.Api.Presentation;
using ZenteRix.Api.Data.Parameters;

namespace ZenteRix.Plugins.WaveformDisplay.Models.ParameterPropertyCache
{
    /// <summary>
    /// Represents a model containing a snapshot of the tracing properties.
    /// These can be dynamic so they can be synced in located along with the current sessions properties value
    /// </summary>
    internal interface IParameterTraceProperties : IDisposable
    {
        string AdditionalMarkers { get; }
        bool ClipTrace { get; }
        double CriticalMaximum { get; }
        double CriticalMinimum { get; }
        AtlasColor DisplayColour { get; }
        double DisplayMaximum { get; }
        double DisplayMinimum { get; }
        double DistributionMaximum { get; }
        double DistributionMinimum { get; }
        string FormatString { get; }
        bool InterpolateBetweenSamples { get; }
        bool IsHidden { get; }
        bool IsPrimary { get; }
        bool IsSelected { get; }
        LineStyle LineStyle { get; }
        Guid ParameterInstanceId { get; }
        bool ShowCriticalLimits { get; }
        bool ShowUnits { get; }
        bool ShowWarningLimits { get; }
        TraceLineStyle TraceStyle { get; }
        int TraceWidth { get; }
        string Units { get; }
        double WarningMaximum { get; }
        double WarningMinimum { get; }
        ParameterYScaleMode YScaleMode { get; }

        /// <summary>
        /// Formats a value with FormatString, adding units when ShowUnits is set.
        /// </summary>
        string FormatValue(object unformattedValue);

        void SyncProperties();
        /// <summary>
        /// Designed with genDocs in mind - it needs to set start/end indexes to audio stream count in some cases
        /// </summary>
        void SyncPropertiesWithSession();
    }
}
