namespace MELRONIX.DataPlatforms.Contracts.MessageValidator
{
    /// <summary>
    /// A message block that passed validation, or a session start or end.
    /// </summary>
    public interface IValidatedMessageBlockInfo
    {
        string DataSource { get; }

        string SessionKey { get; }
    }
}
