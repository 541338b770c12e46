namespace ZenteRix.Api.Model
{
    /// <summary>
    /// What is known of a workbook outside the layout it holds.
    /// </summary>
    public interface IWorkbook
    {
        string Filename { get; }

        string FilePath { get; }

        bool IsLockedToCurrentAssociation { get; }

        WorkbookState State { get; }

        string Title { get; }
    }
}
