/*
 * Event arguments naming the parameter set controller and the index that a reorder should target.
 */
using ZenteRix.Api.Data.Parameters;
using System;

namespace ZenteRix.Plugins.Scatterplot.Interfaces
{
    public sealed class ParameterSetControllerReorderEventArgs : EventArgs
    {
        /// <summary>
        /// Both values are stored as given with no checks, so a null controller or an out-of-range
        /// index reaches the handlers unchanged.
        /// </summary>
        public ParameterSetControllerReorderEventArgs(IParameterSetController targetParameterSetController, int targetIndex)
        {
            Target = targetParameterSetController;
            TargetIndex = targetIndex;
        }

        public IParameterSetController Target { get; private set; }
        public int TargetIndex { get; private set; }
    }
}
