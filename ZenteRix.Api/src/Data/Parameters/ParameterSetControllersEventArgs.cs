using System;
using System.Collections.Generic;

namespace ZenteRix.Api.Data.Parameters
{
    /// <summary>
    /// Parameter set controllers that were synced to their session.
    /// </summary>
    public sealed class ParameterSetControllersEventArgs : EventArgs
    {
        public ParameterSetControllersEventArgs(IReadOnlyList<IParameterSetController> parameterSetControllers)
        {
            ParameterSetControllers = parameterSetControllers;
        }

        public IReadOnlyList<IParameterSetController> ParameterSetControllers { get; }
    }
}
