using System;
using System.Collections.Generic;

namespace ZenteRix.Api.Data.Parameters
{
    /// <summary>
    /// The display order of parameter set controllers changed from an index on.
    /// </summary>
    public sealed class ParameterSetControllersIndexChangeEventArgs : EventArgs
    {
        public ParameterSetControllersIndexChangeEventArgs(int firstIndexChanged, IReadOnlyList<IParameterSetController> parameterSetControllers)
        {
            FirstIndexChanged = firstIndexChanged;
            ParameterSetControllers = parameterSetControllers;
        }

        public int FirstIndexChanged { get; }

        /// <summary>
        /// The set controllers in their new order.
        /// </summary>
        public IReadOnlyList<IParameterSetController> ParameterSetControllers { get; }
    }
}
