namespace MELRONIX.DataPlatforms.Contracts.Base
{
    /// <summary>
    /// Told by the decoder when it meets the start and the end of a session.
    /// </summary>
    public interface ISessionStateListener
    {
        void OnStart(string dataSource, string sessionKey);

        void OnStop(string dataSource, string sessionKey);
    }
}
