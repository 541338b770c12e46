using System;
using System.Collections.Generic;

namespace ZenteRix.Api.AxisMapping
{
    /// <summary>
    /// The x-axis mapping types that plug-ins register.
    /// </summary>
    public interface IXAxisMappingRegister
    {
        void RegisterXAxisMappingType<T>(Guid identifier, string name) where T : IXAxisMapping;

        /// <summary>
        /// The mapping types registered so far.
        /// </summary>
        IReadOnlyList<XAxisMappingTypeRegistration> Registrations { get; }
    }
}
