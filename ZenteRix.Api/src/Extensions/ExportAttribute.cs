using System;

namespace ZenteRix.Api.Extensions
{
    /// <summary>
    /// Marks a type as registered in the container under a contract, with the lifetime of its instances.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = false)]
    public sealed class ExportAttribute : Attribute
    {
        public ExportAttribute(Type contractType, Lifetime lifetime)
        {
            ContractType = contractType;
            Lifetime = lifetime;
        }

        public Type ContractType { get; }

        public Lifetime Lifetime { get; }
    }
}
