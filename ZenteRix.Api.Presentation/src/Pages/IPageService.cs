namespace ZenteRix.Api.Presentation.Pages
{
    public interface IPageService
    {
    }
}
