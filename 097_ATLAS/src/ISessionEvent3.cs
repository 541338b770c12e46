namespace ATLAS
{
    /// <summary>
    /// The session event's default interface as SessionEventClass lists it: ISessionEvent2 and the
    /// event's identifier, the tag that the application's OnSessionEvent reports and that
    /// ISessionEvents4.get_EventById looks up. Its IID is not in the tree, so it carries none.
    /// </summary>
    public interface ISessionEvent3 : ISessionEvent2
    {
        int Id { get; }
    }
}
