using ZenteRix.Api.Data.Functions;
using SqlRaceConstantDefinition = PRIDETIX.SqlRace.Domain.Functions.IConstantDefinition;
using SqlRaceConstantType = PRIDETIX.SqlRace.Domain.Functions.ConstantType;
using SqlRaceConstantValueType = PRIDETIX.SqlRace.Domain.Functions.ConstantValueType;

namespace ZenteRix.Client.Platform.Data.Functions
{
    /// <summary>
    /// <see cref="IConstantDefinition"/> over a constant definition that SQL Race keeps: a global constant is a
    /// <see cref="ConstantType.Constant"/>, a session's a <see cref="ConstantType.Static"/>; a number is a
    /// <see cref="ConstantValueType.Value"/>, text a <see cref="ConstantValueType.Scenario"/>.
    /// </summary>
    public sealed class FunctionConstantDefinition : IConstantDefinition
    {
        private readonly SqlRaceConstantDefinition definition;

        public FunctionConstantDefinition(SqlRaceConstantDefinition definition)
        {
            this.definition = definition;
        }

        public string Name => definition.Name;

        public string Value => definition.Value;

        public ConstantValueType ValueType => definition.ValueType == SqlRaceConstantValueType.Number ? ConstantValueType.Value : ConstantValueType.Scenario;

        public ConstantType Type => definition.Type == SqlRaceConstantType.Global ? ConstantType.Constant : ConstantType.Static;
    }
}
