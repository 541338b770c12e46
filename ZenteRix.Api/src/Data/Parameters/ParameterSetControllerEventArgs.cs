using System;

namespace ZenteRix.Api.Data.Parameters
{
    /// <summary>
    /// A parameter set controller was added to or removed from a provider.
    /// </summary>
    public sealed class ParameterSetControllerEventArgs : EventArgs
    {
        public ParameterSetControllerEventArgs(IParameterSetController parameterSetController)
        {
            ParameterSetController = parameterSetController;
        }

        public IParameterSetController ParameterSetController { get; }
    }
}
