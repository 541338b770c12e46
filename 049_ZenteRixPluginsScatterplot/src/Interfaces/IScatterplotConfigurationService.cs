using System;
using ZenteRix.Api;

namespace ZenteRix.Plugins.Scatterplot.Interfaces
{
    /// <summary>
    /// The configuration service for the scatterplot plugin
    /// </summary>
    internal interface IScatterplotConfigurationService
    {
        /// <summary>
        /// Called when the maximum number of parameters is changed
        /// </summary>
        event EventHandler<ValueChangedEventArgs<int>> MaximumNumberOfParamtersChanged;

        /// <summary>
        /// Gets the maximum number of parameters
        /// </summary>
        int GetMaximumNumberOfParamters();

        /// <summary>
        /// Setting the maximum number of parameters
        /// </summary>
        void SetMaximumNumberOfParameters(int maximumNumberOfParamters);
    }
}
