using System.Collections.Generic;
using System.Linq;
using ZenteRix.Api.Data.Parameters;
using ZenteRix.Api.Model;

namespace ZenteRix.Plugins.Scatterplot.Scatterplot
{
    /// <summary>
    /// Extensions for <see cref="IParameterSetController"/>
    /// </summary>
    public static class ScatterplotParameterSetControllerExtensions
    {
        #region internal helpers

        /// <summary>
        /// Try to get the <see cref="Scatterplot.ScatterplotDataSourceModel"/> display set index from the <see cref="IParameterSetController"/>
        /// </summary>
        /// <returns></returns>
        internal static bool TryGetDisplaySetParameterIndexIndex(this IParameterSetController parameterSetController, out int index)
        {
            // The out value has to be set before the early null return, and -1 is what callers see
            // when the index is not found.
            index = -1;

            if (parameterSetController == null) return false;

            foreach (var pc in parameterSetController.ParameterControllers)
            {
                // The first parameter controller in the set that holds the key decides the index,
                // so any later controllers are not checked.
                if (pc.Model.TryGetValue("ScatterplotDisplaySetParameterIndex", out index))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Get the primary <see cref="IParameterController"/> in a set of <see cref="IParameterSetController"/>
        /// </summary>
        internal static IParameterController GetPrimaryParameterController(this IReadOnlyList<IParameterSetController> parameterSetControllers, IParameterController parameterController)
        {
            // A set is matched by its identifier first and then by a parameter with the same Guid.
            // The result is null when no set matches.
            return parameterSetControllers
                .Where(p => p.Identifier == parameterController.Identifier).ToArray()
                .FirstOrDefault(controllers => controllers.Model.Parameters.Any(x => x.Guid == parameterController.Model.Guid))
                ?.Primary;
        }

        #endregion
    }
}
