using System;
using System.Collections.Generic;

namespace ZenteRix.Api.AxisMapping
{
    /// <summary>
    /// <see cref="IXAxisMappingRegister"/>: a later registration under an identifier replaces the earlier one.
    /// </summary>
    public sealed class XAxisMappingRegister : IXAxisMappingRegister
    {
        private readonly object sync = new object();
        private readonly List<XAxisMappingTypeRegistration> registrations = new List<XAxisMappingTypeRegistration>();

        public IReadOnlyList<XAxisMappingTypeRegistration> Registrations
        {
            get
            {
                lock (sync)
                {
                    return registrations.ToArray();
                }
            }
        }

        public void RegisterXAxisMappingType<T>(Guid identifier, string name) where T : IXAxisMapping
        {
            lock (sync)
            {
                registrations.RemoveAll(r => r.Identifier == identifier);
                registrations.Add(new XAxisMappingTypeRegistration(identifier, name, typeof(T)));
            }
        }
    }
}
