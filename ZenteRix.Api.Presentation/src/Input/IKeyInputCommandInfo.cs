namespace ZenteRix.Api.Presentation.Input
{
    /// <summary>
    /// A key command that a part offers; the host and plug-ins register theirs with the container.
    /// </summary>
    public interface IKeyInputCommandInfo
    {
    }
}
