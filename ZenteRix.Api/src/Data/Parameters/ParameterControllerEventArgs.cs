using System;

namespace ZenteRix.Api.Data.Parameters
{
    /// <summary>
    /// A parameter controller of a parameter set controller was added, removed or cleared.
    /// </summary>
    public class ParameterControllerEventArgs : EventArgs
    {
        public ParameterControllerEventArgs(IParameterController parameter, IParameterSetController parameterSetController)
        {
            ParameterSetController = parameterSetController;
            Parameter = parameter;
        }

        /// <summary>
        /// A parameter controller not tied to a set controller.
        /// </summary>
        public ParameterControllerEventArgs(IParameterController parameter)
            : this(parameter, null)
        {
        }

        public IParameterSetController ParameterSetController { get; }

        public IParameterController Parameter { get; }
    }
}
