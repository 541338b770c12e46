using System;
using ZenteRix.Api.Data.Parameters;
using ZenteRix.Api.Model;

namespace ZenteRix.Client.Presentation.Model
{
    /// <summary>
    /// <see cref="IModelController"/>: a new display of the type gets an identity of its own, the type followed by a
    /// 32-digit hex Guid, as the host names its pages; a new parameter model is titled with the parameter's name.
    /// </summary>
    public sealed class ModelController : IModelController
    {
        public Display CreateDisplay(string parentIdentity, string displayType)
        {
            return new Display
            {
                Identity = $"{displayType}{Guid.NewGuid():N}",
                ParentIdentity = parentIdentity,
                DisplayType = displayType
            };
        }

        public ParameterModel CreateParameterModel(IParameter parameter)
        {
            return new ParameterModel { Title = parameter.Name, Identifier = parameter.Identifier };
        }
    }
}
