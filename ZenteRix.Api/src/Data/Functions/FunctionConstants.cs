using System;

namespace ZenteRix.Api.Data.Functions
{
    public sealed class FunctionConstants : IFunctionConstants
    {
        /// <summary>
        /// Returned by FdlUniqueId. It is fixed, so every instance reports the same identity.
        /// </summary>
        private static readonly Guid FdlImplementationTypeId = new Guid("5a0c3f52-7d4e-4c8b-9a61-2f1e0d7b3c94");

        // The identity SQL Race gives its .NET function kind (DotNetFunctionConstants.UniqueId).
        private static readonly Guid DotNetImplementationTypeId = new Guid("B5EA8B7F-7025-441C-A94E-44EC59AA8DE2");

        public Guid FdlUniqueId => FdlImplementationTypeId;

        public Guid DotNetUniqueId => DotNetImplementationTypeId;

        /// <summary>
        /// FunctionsFactory uses this when no application name is given.
        /// </summary>
        public string FunctionsApplication => "Functions";
    }
}
