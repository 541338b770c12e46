namespace ATLAS
{
    /// <summary>
    /// The item type of a lap, as ILaps.get_Number returns it. No caller reads a member of it, and its
    /// interface is not in the tree, so it declares none.
    /// </summary>
    public interface Lap
    {
    }
}
