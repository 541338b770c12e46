/*
 * Keeps the latest session info per data source and session key, built from the log file reader's
 * start and stop events. Each entry is stored and then re-raised as SessionStarted or
 * SessionStopped. Every event replaces the stored entry, so a stop overwrites the info recorded at
 * start.
 */
using MELRONIX.DataPlatforms.DataRecorder.Core.Abstractions;
using MELRONIX.DataPlatforms.DataRecorder.Core.Contracts;
using MELRONIX.DataPlatforms.USB.Logger.Recorder.Abstraction;
using MELRONIX.DataPlatforms.USB.Logger.Recorder.Processing.Abstraction;
using MELRONIX.DataPlatforms.USB.Logger.Recorder.Reading.Contracts;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;

namespace MELRONIX.DataPlatforms.USB.Logger.Recorder.Processing
{
    internal class UsbSessionInfoProvider : IUsbSessionInfoProvider
    {
        private readonly ConcurrentDictionary<(string DataSource, string SessionKey), RecorderSessionInfo> recorderSessionInfoDictionary = [];

        private readonly IUsbLogFileReader usbLogFileReader;

        public event EventHandler<RecorderSessionInfo>? SessionStarted;

        public event EventHandler<RecorderSessionInfo>? SessionStopped;

        public event EventHandler<RecorderSessionInfo>? SessionUpdated;

        public event EventHandler<RecorderSessionAssociationInfo>? SessionAssociationUpdated;

        public UsbSessionInfoProvider(IUsbLogFileReader usbLogFileReader)
        {
            this.usbLogFileReader = usbLogFileReader;
            this.usbLogFileReader.SessionStarted += UsbLogFileReader_SessionStarted;
            this.usbLogFileReader.SessionStopped += UsbLogFileReader_SessionStopped;
        }

        /// <summary>
        /// Returns a new list, a snapshot of the stored values at the time of the call.
        /// </summary>
        public IReadOnlyList<RecorderSessionInfo> GetAllSessions() => this.recorderSessionInfoDictionary.Values.ToList();

        /// <summary>
        /// An unknown pair yields the type's default rather than throwing.
        /// </summary>
        public RecorderSessionInfo GetSessionInfo(string dataSource, string sessionKey) =>
            this.recorderSessionInfoDictionary.GetValueOrDefault((dataSource, sessionKey));

        /// <summary>
        /// Overwrites any existing entry for the pair without raising an event.
        /// </summary>
        public void AddSessionInfo(string dataSource, string sessionKey, RecorderSessionInfo sessionInfo) =>
            this.recorderSessionInfoDictionary[(dataSource, sessionKey)] = sessionInfo;

        private void UsbLogFileReader_SessionStopped(object? sender, SessionStoppedEventArgs e)
        {
            // Built like the start info but with the flag true and an empty details dictionary, so
            // details captured at start are not kept. The offset is the local offset at the moment
            // the event is handled.
            var sessionInfo = new RecorderSessionInfo(
                e.SessionKey, e.Identifier, e.Type, e.DataSource, 1, true, new Dictionary<string, string>(), DateTimeOffset.Now.Offset, []);

            this.recorderSessionInfoDictionary[(e.DataSource, e.SessionKey)] = sessionInfo;
            this.SessionStopped?.Invoke(this, sessionInfo);
        }

        private void UsbLogFileReader_SessionStarted(object? sender, SessionStartedEventArgs e)
        {
            var sessionInfo = new RecorderSessionInfo(
                e.SessionKey, e.Identifier, e.Type, e.DataSource, 1, false, e.SessionDetails, DateTimeOffset.Now.Offset, []);

            // Stored before raising, so a handler calling GetSessionInfo already sees this entry.
            this.recorderSessionInfoDictionary[(e.DataSource, e.SessionKey)] = sessionInfo;
            this.SessionStarted?.Invoke(this, sessionInfo);
        }
    }
}
