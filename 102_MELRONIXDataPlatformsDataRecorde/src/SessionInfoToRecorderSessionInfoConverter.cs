/*
 * Provides an extension method that copies a support library session info into a recorder session
 * info, one property at a time.
 */
using MELRONIX.DataPlatforms.DataRecorder.Core.Contracts;
using MELRONIX.DataPlatforms.Streaming.Support.Lib.Core.Contracts.SessionInfoModule.Abstractions;
using System;

namespace MELRONIX.DataPlatforms.DataRecorder.StreamAPI.Reader
{
    internal static class SessionInfoToRecorderSessionInfoConverter
    {
        /// <summary>
        /// Each value is passed through unchanged in constructor order; a null session info throws
        /// as soon as its first property is read.
        /// </summary>
        public static RecorderSessionInfo ConvertToRecorderSessionInfo(this ISessionInfo sessionInfo)
        {
            return new RecorderSessionInfo(
                sessionInfo.SessionKey,
                sessionInfo.Identifier,
                sessionInfo.Type,
                sessionInfo.DataSource,
                sessionInfo.Version,
                sessionInfo.Historical,
                sessionInfo.Details,
                sessionInfo.UtcOffset,
                sessionInfo.AssociateSessionKeys);
        }
    }
}
