namespace PRIDETIX.OCS.Settings.Forms
{
    /// <summary>
    /// One entry of a path list: the other thing a <see cref="ControlTag"/> can hold instead of a
    /// Setting. The options dialog edits its single-path settings as settings, so no editor is
    /// tagged with a Path and nothing reads one.
    /// </summary>
    internal sealed class Path
    {
    }
}
