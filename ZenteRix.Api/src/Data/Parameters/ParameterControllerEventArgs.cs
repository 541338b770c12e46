using System;

namespace ZenteRix.Api.Data.Parameters
{
    /// <summary>
    /// A parameter controller of a parameter set controller was added, removed or cleared.
    /// </summary>
    public sealed class ParameterControllerEventArgs : EventArgs
    {
        public ParameterControllerEventArgs(IParameterSetController parameterSetController, IParameterController parameter)
        {
            ParameterSetController = parameterSetController;
            Parameter = parameter;
        }

        /// <summary>
        /// A parameter controller not tied to a set controller.
        /// </summary>
        public ParameterControllerEventArgs(IParameterController parameter)
            : this(null, parameter)
        {
        }

        public IParameterSetController ParameterSetController { get; }

        public IParameterController Parameter { get; }
    }
}
