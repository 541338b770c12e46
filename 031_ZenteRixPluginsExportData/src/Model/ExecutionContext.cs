/*
 * Bundles the parameter set provider, PDA service and session as public, freely reassignable
 * fields.
 */
using ZenteRix.Api.Data.ParameterDataAccess;
using ZenteRix.Plugins.ExportData.Interfaces;

namespace ZenteRix.Plugins.ExportData.Model
{
    internal class ExecutionContext
    {
        public Api.Data.Parameters.IParameterSetProvider ParameterSetProvider;
        public IPdaService PdaService;
        public ISession Session;
    }
}
