namespace ZenteRix.Api.Core
{
    /// <summary>
    /// Names an item of the workbook (workbook, page, display, tool window) and the item it belongs to.
    /// </summary>
    public interface IScopeIdentity
    {
        string Identity { get; }

        string ParentIdentity { get; }

        string TypeName { get; }

        /// <summary>
        /// The identity of the item this one was copied from; null when it is no copy.
        /// </summary>
        string ClonedIdentity { get; }
    }
}
