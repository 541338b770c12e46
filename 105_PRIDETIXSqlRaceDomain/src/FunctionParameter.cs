using System;
using PRIDETIX.SqlRace.Enumerators;

namespace PRIDETIX.SqlRace.Domain
{
    /// <summary>
    /// An output parameter of a function instance, identified in the session configuration by
    /// FunctionInstanceIdentifier.
    /// </summary>
    public class FunctionParameter : ParameterBase, IFunctionParameter
    {
        public FunctionParameter(string identifier, string name)
            : base(identifier, name)
        {
        }

        public override event EventHandler UnderlyingDataSourceChanged;

        public Guid FunctionInstanceIdentifier { get; set; }

        public override ParameterType ParameterType => ParameterType.Function;
    }
}
