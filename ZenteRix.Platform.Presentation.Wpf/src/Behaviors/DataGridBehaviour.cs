namespace ZenteRix.Platform.Presentation.Wpf.Behaviors
{
    /// <summary>
    /// Names the data templates of a data grid whose columns are built from definitions: a column's
    /// cell template is the resource keyed by its header followed by <see cref="CellTemplatePostFix"/>.
    /// </summary>
    public static class DataGridBehaviour
    {
        public const string CellTemplatePostFix = "CellTemplate";
    }
}
