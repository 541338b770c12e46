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
        /// else the first loaded set): after the provider's sets, or from the position on when one is given.
        /// </summary>
        public static void AddParameters(this IEnumerable<ParameterSetModel> parameterSetModels, ISessionService sessionService,
            ICompositeSessionContainerController compositeSessionContainerController, IParameterSetProvider parameterSetProvider,
            int position = -1)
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
                    var parameterSetController = parameterSetProvider.AddParameterSet(parameterSet, model, false);
                    if (position >= 0 && parameterSetController != null)
                    {
                        parameterSetProvider.ReorderParameters(parameterSetController, position++);
                    }
                }
            }
        }

        /// <summary>
        /// Adds the parameter sets of the parameters with the identifiers, as <see cref="AddParameters(IEnumerable{ParameterSetModel},ISessionService,ICompositeSessionContainerController,IParameterSetProvider,int)"/>.
        /// </summary>
        public static void AddParameters(this IEnumerable<string> parameterIdentifiers, ISessionService sessionService,
            ICompositeSessionContainerController compositeSessionContainerController, IParameterSetProvider parameterSetProvider,
            int position = -1)
        {
            parameterIdentifiers.Select(i => new ParameterSetModel { Identifier = i })
                .AddParameters(sessionService, compositeSessionContainerController, parameterSetProvider, position);
        }
    }
}
