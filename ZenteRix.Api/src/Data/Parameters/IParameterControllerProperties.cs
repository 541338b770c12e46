namespace ZenteRix.Api.Data.Parameters
{
    /// <summary>
    /// The settable display properties of a parameter controller.
    /// </summary>
    public interface IParameterControllerProperties
    {
        double DisplayMinimum { get; set; }

        double DisplayMaximum { get; set; }

        double WarningMinimum { get; set; }

        double WarningMaximum { get; set; }

        double CriticalMinimum { get; set; }

        double CriticalMaximum { get; set; }

        bool ShowWarningLimits { get; set; }

        bool ShowCriticalLimits { get; set; }

        string DisplayName { get; set; }

        /// <summary>
        /// Units has only a getter, unlike every other property here, so it cannot be changed
        /// through this interface.
        /// </summary>
        string Units { get; }

        SampleMode SampleMode { get; set; }
    }
}
