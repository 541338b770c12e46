using System;

namespace ZenteRix.Api.Data.Functions
{
    public sealed class FunctionConstants : IFunctionConstants
    {
        private static readonly Guid FdlImplementationTypeId = new Guid("5a0c3f52-7d4e-4c8b-9a61-2f1e0d7b3c94");

        public Guid FdlUniqueId => FdlImplementationTypeId;

        public string FunctionsApplication => "Functions";
    }
}
