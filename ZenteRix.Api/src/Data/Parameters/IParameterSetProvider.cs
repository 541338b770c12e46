using System.Collections.Generic;
using ZenteRix.Api.Model;

namespace ZenteRix.Api.Data.Parameters
{
    /// <summary>
    /// The parameters a display shows.
    /// </summary>
    public interface IParameterSetProvider
    {
        IEnumerable<IParameterSetController> ParameterSetControllers { get; }

        bool CanAddParameters { get; }

        /// <summary>
        /// Adds a parameter to the display, with its saved settings when a model is given.
        /// </summary>
        void RemoveParameterSetController(IParameterSetController parameterSetController);

        IParameterSetController AddParameterSet(IParameterSet parameterSet, ParameterSetModel parameterSetModel, bool isRestoring);
    }
}
