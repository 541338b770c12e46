namespace ZenteRix.Api.Presentation.Input
{
    public interface IKeyHandlingSupported
    {
    }
}
