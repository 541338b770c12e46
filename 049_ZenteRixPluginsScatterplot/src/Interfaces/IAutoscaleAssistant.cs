using System.Collections.Generic;
using ZenteRix.Api.Data.Parameters;
using ZenteRix.Api.Data.Request;

namespace ZenteRix.Plugins.Scatterplot.Interfaces
{
    /// <summary>
    /// Provides methods to autoscale a parameter's value ranges.
    /// </summary>
    public interface IAutoscaleAssistant
    {
        #region Methods

        /// <summary>
        /// Autoscale a single parameter and update all views. The parameter data will be taken from a given dataset.
        /// </summary>
        /// <param name="parameter">The parameter <see cref="IParameterController" /> to autoscale.</param>
        /// <param name="dataResult">The <see cref="IDataResultBase" /> to take data from.</param>
        void AutoscaleParameter(IParameterController parameter, IDataResultBase dataResult);

        /// <summary>
        /// Autoscale a set of parameters.
        /// </summary>
        /// <param name="parameters">A collection of parameters to autoscale.</param>
        void AutoscaleParameters(IEnumerable<IParameterController> parameters);

        /// <summary>
        /// Reset the given parameters across all the downsample data sets.
        /// </summary>
        /// <param name="parameters">The collection of parameters that will be reset across all the downsample data sets.</param>
        /// <param name="parameterSetProvider"><see cref="IParameterSetProvider" /> for replacing parameter set.</param>
        void ResetAutoscaleOn(IEnumerable<IParameterController> parameters, IParameterSetProvider parameterSetProvider);
        #endregion
    }
}
