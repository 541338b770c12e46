namespace MELRONIX.DataPlatforms.Abstractions.Logging
{
    /// <summary>
    /// Logger the data platform components write to, one method a level.
    /// </summary>
    public interface ILogger
    {
        void Trace(string message);

        void Debug(string message);

        void Info(string message);

        void Warning(string message);

        void Error(string message);
    }
}
