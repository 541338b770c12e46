namespace MELRONIX.DataPlatforms.MessageValidator.Component.Abstraction
{
    /// <summary>
    /// Counts the message blocks that pass validation and those that fail, per session.
    /// </summary>
    public interface IMessageValidatorMetricUpdater
    {
        void IncrementValidMessages(string dataSource, string sessionKey, int count);

        void IncrementInvalidMessages(string dataSource, string sessionKey, int count);
    }
}
