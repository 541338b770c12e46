using System;

namespace ZenteRix.Api.AxisMapping
{
    /// <summary>
    /// The x-axis mapping types that plug-ins register.
    /// </summary>
    public interface IXAxisMappingRegister
    {
        void RegisterXAxisMappingType<T>(Guid identifier, string name) where T : IXAxisMapping;
    }
}
