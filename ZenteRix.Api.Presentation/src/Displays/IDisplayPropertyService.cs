namespace ZenteRix.Api.Presentation.Displays
{
    /// <summary>
    /// The display property editing shared by the display properties view models.
    /// </summary>
    public interface IDisplayPropertyService
    {
    }
}
