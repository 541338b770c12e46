namespace ATLAS
{
    /// <summary>
    /// The coclass interface of SessionEventClass, over its default interface ISessionEvent3
    /// (whose IID is not in the tree).
    /// </summary>
    public interface SessionEvent : ISessionEvent3
    {
    }
}
