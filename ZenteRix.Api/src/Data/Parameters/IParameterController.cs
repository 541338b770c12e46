namespace ZenteRix.Api.Data.Parameters
{
    /// <summary>
    /// A parameter as a display shows it: its source parameter and the display's settings for it.
    /// </summary>
    public interface IParameterController
    {
        IParameter Parameter { get; }

        bool IsSelected { get; set; }

        string Name { get; }

        string FullDescription { get; }

        string Units { get; }

        string FormatString { get; }

        string DataType { get; }

        string DataSource { get; }

        string DataBitMask { get; }

        string ErrorBitMask { get; }

        double DisplayMinimum { get; }

        double DisplayMaximum { get; }

        double WarningMinimum { get; }

        double WarningMaximum { get; }

        double? DistributionMinimum { get; }

        double? DistributionMaximum { get; }

        double FilterFrequency { get; }

        bool InterpolateBetweenSamples { get; }

        ParameterYScaleMode YScaleMode { get; }
    }
}
