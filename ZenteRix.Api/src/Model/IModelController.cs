using ZenteRix.Api.Data.Parameters;

namespace ZenteRix.Api.Model
{
    /// <summary>
    /// Creates the items of the workbook model.
    /// </summary>
    public interface IModelController
    {
        Display CreateDisplay(string parentIdentity, string displayType);

        /// <summary>
        /// A new model for the parameter's settings on a display.
        /// </summary>
        ParameterModel CreateParameterModel(IParameter parameter);
    }
}
