namespace ZenteRix.Api.Presentation.Input
{
    public interface IKeyHandlingService
    {
    }
}
