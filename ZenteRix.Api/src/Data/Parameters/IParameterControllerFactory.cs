using ZenteRix.Api.Core;
using ZenteRix.Api.Model;

namespace ZenteRix.Api.Data.Parameters
{
    public interface IParameterControllerFactory
    {
        /// <summary>
        /// A parameter controller of the parameter for a display (its scope identity), with its colour and the
        /// settings kept in its model.
        /// </summary>
        IParameterController Create(IParameter parameter, IScopeIdentity scopeIdentity, IModelController modelController, AtlasColor color,
            Workbook workbook, ParameterModel parameterModel);
    }
}
