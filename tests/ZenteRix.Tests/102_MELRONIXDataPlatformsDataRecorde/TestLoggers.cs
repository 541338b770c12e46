using System.Collections.Concurrent;
using MELRONIX.DataPlatforms.DataRecorder.StreamAPI.Reader.Abstractions;

namespace ZenteRix.Tests.P102
{
    /// <summary>
    /// Keeps the lines the reader and the support library log, for the tests to show on failure.
    /// </summary>
    internal sealed class TestLogger : MELRONIX.DataPlatforms.Abstractions.Logging.ILogger, ISupportLibLogger
    {
        public ConcurrentQueue<string> Lines { get; } = new();

        public void Trace(string message) => Lines.Enqueue("TRACE " + message);
        public void Debug(string message) => Lines.Enqueue("DEBUG " + message);
        public void Info(string message) => Lines.Enqueue("INFO " + message);
        public void Warning(string message) => Lines.Enqueue("WARN " + message);
        public void Error(string message) => Lines.Enqueue("ERROR " + message);
    }
}
