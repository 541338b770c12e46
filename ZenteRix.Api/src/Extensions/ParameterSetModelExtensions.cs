using System.Collections.Generic;
using System.Linq;
using ZenteRix.Api.Data.Parameters;
using ZenteRix.Api.Data.Sessions;
using ZenteRix.Api.Model;

namespace ZenteRix.Api.Extensions
{
    public static class ParameterSetModelExtensions
    {
        /// <summary>
        /// Adds to the provider the parameter sets of the models whose parameters the set holds (the display's set,
        /// else the first loaded set).
        /// </summary>
        public static void AddParameters(this IEnumerable<ParameterSetModel> parameterSetModels, ISessionService sessionService,
            ICompositeSessionContainerController compositeSessionContainerController, IParameterSetProvider parameterSetProvider)
        {
            var container = compositeSessionContainerController ?? sessionService.CompositeSessionContainerControllers.FirstOrDefault();
            if (container == null)
            {
                return;
            }

            foreach (var model in parameterSetModels)
            {
                var parameterSet = container.Parameters.FirstOrDefault(p => p.Identifier == model.Identifier);
                if (parameterSet != null)
                {
                    parameterSetProvider.AddParameterSet(parameterSet, model, false);
                }
            }
        }
    }
}
