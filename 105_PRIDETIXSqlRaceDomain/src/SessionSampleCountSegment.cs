using SELNEVO.Core;

namespace PRIDETIX.SqlRace.Domain
{
    /// <summary>
    /// Represents a session sample segment.
    /// </summary>
    public class SessionSampleCountSegment
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SessionSampleCountSegment"/> class.
        /// </summary>
        /// <param name="sessionKey">The session key.</param>
        /// <param name="startTimestamp">The start timestamp.</param>
        /// <param name="sampleCount">The sample count.</param>
        public SessionSampleCountSegment(SessionKey sessionKey, long startTimestamp, int sampleCount)
        {
            // Immutable: all three values are set here and exposed through getters only. The
            // sample count is an int; the start timestamp is a long.
            this.StartTimestamp = startTimestamp;
            this.SessionKey = sessionKey;
            this.SampleCount = sampleCount;
        }

        /// <summary>
        /// Gets the count of samples.
        /// </summary>
        /// <value>
        /// The count of samples.
        /// </value>
        public int SampleCount { get; }

        /// <summary>
        /// Gets the session key.
        /// </summary>
        /// <value>
        /// The session key.
        /// </value>
        public SessionKey SessionKey { get; }

        /// <summary>
        /// Gets the start timestamp.
        /// </summary>
        /// <value>
        /// The start timestamp.
        /// </value>
        public long StartTimestamp { get; }
    }
}
