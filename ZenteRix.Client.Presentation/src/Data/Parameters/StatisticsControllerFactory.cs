using ZenteRix.Api.Data;

namespace ZenteRix.Client.Presentation.Data.Parameters
{
    /// <summary>
    /// <see cref="IStatisticsControllerFactory"/>: a new statistics controller for each display.
    /// </summary>
    public sealed class StatisticsControllerFactory : IStatisticsControllerFactory
    {
        public IStatisticsController Create()
        {
            return new StatisticsController();
        }
    }
}
