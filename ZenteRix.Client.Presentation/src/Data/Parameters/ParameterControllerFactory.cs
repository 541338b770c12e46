using ZenteRix.Api.Core;
using ZenteRix.Api.Data.ParameterDataAccess;
using ZenteRix.Api.Data.Parameters;
using ZenteRix.Api.Model;

namespace ZenteRix.Client.Presentation.Data.Parameters
{
    /// <summary>
    /// <see cref="IParameterControllerFactory"/>: parameter controllers reading through the program's parameter data access;
    /// a parameter without saved settings gets a new model from the model controller.
    /// </summary>
    public sealed class ParameterControllerFactory : IParameterControllerFactory
    {
        private readonly IPdaService pdaService;

        public ParameterControllerFactory(IPdaService pdaService)
        {
            this.pdaService = pdaService;
        }

        public IParameterController Create(IParameter parameter, IScopeIdentity scopeIdentity, IModelController modelController, AtlasColor color,
            Workbook workbook, ParameterModel parameterModel)
        {
            return new ParameterController(parameter, parameterModel ?? modelController.CreateParameterModel(parameter), color,
                parameterModel != null, pdaService);
        }
    }
}
