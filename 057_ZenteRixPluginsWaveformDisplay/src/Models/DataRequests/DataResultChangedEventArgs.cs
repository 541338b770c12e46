/*
 * Carries a changed data result, the parameter controller it belongs to and the generic X-axis
 * request behind it, together as one event payload.
 */
using System;

using ZenteRix.Api.Data.Parameters;
using ZenteRix.Api.Data.Request;

namespace ZenteRix.Plugins.WaveformDisplay.Models.DataRequests
{
    internal sealed class DataResultChangedEventArgs : EventArgs
    {
        #region Constructors

        /// <summary>
        /// Stores the three arguments as given without checking any of them for null, and the
        /// getter-only properties keep them fixed afterwards.
        /// </summary>
        public DataResultChangedEventArgs(IParameterController parameterController, IDataResult dataResult, GenericXAxisDataRequest dataRequestGenericXAxisData)
        {
            ParameterController = parameterController;
            DataResult = dataResult;
            DataRequestGenericXAxisData = dataRequestGenericXAxisData;
        }
        #endregion

        public GenericXAxisDataRequest DataRequestGenericXAxisData { get; }

        public IDataResult DataResult { get; }

        public IParameterController ParameterController { get; }
    }
}
