namespace ZenteRix.Api.Data
{
    /// <summary>
    /// Creates statistics controllers.
    /// </summary>
    public interface IStatisticsControllerFactory
    {
        IStatisticsController Create();
    }
}
