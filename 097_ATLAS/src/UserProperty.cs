namespace ATLAS
{
    /// <summary>
    /// One user property of a workbook, as IUserProperties returns it: its name and its value (a
    /// VARIANT). Its interface is not in the tree, so it carries no IID.
    /// </summary>
    public interface UserProperty
    {
        string Name { get; }

        object Value { get; }
    }
}
