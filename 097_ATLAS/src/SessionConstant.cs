namespace ATLAS
{
    /// <summary>
    /// The item type of a session constant, as ISessionConstants.get_Index and Add return it. No caller reads a member of it, and its
    /// interface is not in the tree, so it declares none.
    /// </summary>
    public interface SessionConstant
    {
    }
}
