namespace ATLAS
{
    /// <summary>
    /// The item type of a session detail, as ISessionDetails.get_Index returns it. No caller reads a member of it, and its
    /// interface is not in the tree, so it declares none.
    /// </summary>
    public interface SessionDetail
    {
    }
}
