namespace PRIDETIX.SqlRace.Domain
{
    /// <summary>
    /// The session manager exported as the application information service; no member of it is called.
    /// </summary>
    public interface IApplicationInformationService
    {
    }
}
