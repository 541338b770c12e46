/*
 * Holds what VirtualParameterInfoFactory.TryCreateInfo builds for one virtual parameter: its
 * session key, generated function text, the compiled template and the source parameter data
 * accesses it reads.
 */
namespace PRIDETIX.SqlRace.Domain.VirtualParameters
{
    using System.Collections.Generic;

    using MELRONIX.DataPlatforms.Functions.Services.Virtuals;

    using SELNEVO.Core;

    internal class VirtualParameterInfo
    {
        public VirtualParameterInfo()
        {
            this.SourcePdas = new List<ParameterDataAccessBase>();
        }

        public string PdaIdentifier { get; set; }

        public SessionKey SessionKey { get; set; }

        public IVirtualTemplate CompiledFunction { get; set; }

        public List<ParameterDataAccessBase> SourcePdas { get; set; }

        public string FunctionText { get; set; }
    }
}
