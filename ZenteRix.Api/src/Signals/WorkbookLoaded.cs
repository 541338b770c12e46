namespace ZenteRix.Api.Signals
{
    public class WorkbookLoaded
    {
    }
}
