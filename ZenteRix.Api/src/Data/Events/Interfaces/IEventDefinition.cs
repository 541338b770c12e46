namespace ZenteRix.Api.Data.Events.Interfaces
{
    /// <summary>
    /// A kind of event: its numeric id, text, group and priority.
    /// </summary>
    public interface IEventDefinition
    {
        int EventDefinitionId { get; }

        string Description { get; }

        string GroupName { get; }

        EventPriority Priority { get; }
    }
}
