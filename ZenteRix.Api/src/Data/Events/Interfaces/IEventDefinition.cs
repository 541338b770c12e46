namespace ZenteRix.Api.Data.Events.Interfaces
{
    public interface IEventDefinition
    {
        int EventDefinitionId { get; }
    }
}
