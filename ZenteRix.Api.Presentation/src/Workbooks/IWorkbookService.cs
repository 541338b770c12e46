namespace ZenteRix.Api.Presentation.Workbooks
{
    public interface IWorkbookService
    {
    }
}
