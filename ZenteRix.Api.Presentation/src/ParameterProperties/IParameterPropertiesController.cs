using System.Collections.Generic;
using System.Linq;
using ZenteRix.Api.Data.Parameters;

namespace ZenteRix.Api.Presentation.ParameterProperties
{
    /// <summary>
    /// Opens the properties of the selected parameters.
    /// </summary>
    public interface IParameterPropertiesController
    {
        /// <summary>
        /// Shows the parameter properties view registered under the name, at the given level, for the selected parameters.
        /// </summary>
        void ShowParameterProperties(PropertyLevel propertyLevel, string parameterPropertiesViewName);

        /// <summary>
        /// Shows the parameter properties view for these parameters.
        /// </summary>
        void ShowParameterProperties(IReadOnlyList<IParameterController> parameterControllers, PropertyLevel propertyLevel,
            string parameterPropertiesViewName);

        /// <summary>
        /// Shows the parameter properties view for these parameters of a session (not shown on a display), with the
        /// settings the workbook keeps for them.
        /// </summary>
        void ShowParameterProperties(IReadOnlyList<IParameter> parameters, PropertyLevel propertyLevel, string parameterPropertiesViewName);

        /// <summary>
        /// Shows the parameter properties view for these parameters (any sequence of them).
        /// </summary>
        void ShowParameterProperties(IEnumerable<IParameterController> parameterControllers, PropertyLevel propertyLevel,
            string parameterPropertiesViewName) => ShowParameterProperties(parameterControllers.ToList(), propertyLevel, parameterPropertiesViewName);

        /// <summary>
        /// Shows the parameter properties view for these parameters at the selected parameters' level.
        /// </summary>
        void ShowParameterProperties(IEnumerable<IParameterController> parameterControllers, string parameterPropertiesViewName) =>
            ShowParameterProperties(parameterControllers, PropertyLevel.Selected, parameterPropertiesViewName);

        /// <summary>
        /// The properties objects for these parameters at the level; the level and parameters shown before are
        /// handed back so that the caller can restore them.
        /// </summary>
        IReadOnlyCollection<ISelectedParameterPropertiesViewModel> GetParameterProperties(PropertyLevel propertyLevel,
            string parameterPropertiesViewName, IReadOnlyCollection<IParameterController> parameterControllers,
            out PropertyLevel previousPropertyLevel, out IReadOnlyCollection<IParameterController> previousParameterControllers);
    }
}
