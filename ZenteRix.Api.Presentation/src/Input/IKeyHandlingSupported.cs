namespace ZenteRix.Api.Presentation.Input
{
    /// <summary>
    /// Marks a view model that handles key commands through its key handling service.
    /// </summary>
    public interface IKeyHandlingSupported
    {
    }
}
