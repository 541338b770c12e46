using PRIDETIX.SqlRace.Domain;
using ZenteRix.Api.Data.Errors.Interfaces;

namespace ZenteRix.Client.Platform.Data
{
    /// <summary>
    /// <see cref="IErrorDefinition"/> over an error definition of a SQL Race session's configuration.
    /// </summary>
    public sealed class SqlRaceErrorDefinition : IErrorDefinition
    {
        private readonly ErrorDefinition definition;

        public SqlRaceErrorDefinition(ErrorDefinition definition)
        {
            this.definition = definition;
        }

        public string Name => definition.ErrorDefinitionName;

        public string CurrentIdentifier => definition.CurrentErrorIdentifier;

        public string LoggedIdentifier => definition.LoggedErrorIdentifier;
    }
}
