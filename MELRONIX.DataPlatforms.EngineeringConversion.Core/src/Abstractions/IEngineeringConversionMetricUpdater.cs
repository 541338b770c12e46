namespace MELRONIX.DataPlatforms.EngineeringConversion.Core.Abstractions
{
    /// <summary>
    /// Counts the samples converted and the messages that could not be converted, per session.
    /// </summary>
    public interface IEngineeringConversionMetricUpdater
    {
        void IncrementConvertedSamples(string dataSource, string sessionKey, int count);

        void IncrementDroppedMessages(string dataSource, string sessionKey, int count);
    }
}
