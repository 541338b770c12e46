using System;
using System.Collections.Generic;

namespace ZenteRix.Api.AxisMapping
{
    /// <summary>
    /// A mapping of time to another x axis (for example distance), with the parameters it reads and its settings view.
    /// </summary>
    public interface IXAxisMapping
    {
        event EventHandler ConfigurationChanged;

        IXAxisMappingConfigurationView ConfigurationView { get; }

        IReadOnlyList<IXAxisMappingParameterInput> ParameterInputs { get; }

        IAxis GetAxis();

        XAxisMappingOutput Map(IXAxisMappingInput input);
    }
}
