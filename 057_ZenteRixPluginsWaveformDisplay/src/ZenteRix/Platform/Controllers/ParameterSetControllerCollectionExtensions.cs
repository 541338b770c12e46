using System.Collections.Generic;
using System.Linq;
using ZenteRix.Api.Data.Parameters;

// Bringing the IParameterController Extensions into the ZenteRix.Platform.Controllers namespace
// allows most developers to use this method without changing their using statements.
namespace ZenteRix.Platform.Controllers
{
    /// <summary>
    /// Extends parameter set controllers to flatten and filter their parameter controllers.
    /// </summary>
    internal static class ParameterSetControllerCollectionExtensions
    {
        public static IReadOnlyList<IParameterController> GetSelectedParameters(this IEnumerable<IParameterSetController> parameterSetControllers)
        {
            // Returns an empty list when nothing is selected; ToList takes a snapshot, so later
            // selection changes do not alter the result.
            return parameterSetControllers.SelectMany(x => x.ParameterControllers).Where(x => x.IsSelected).ToList();
        }
    }
}
