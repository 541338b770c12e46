/*
 * Wraps a recorder module behind the adapter interface, passing each call straight through and
 * translating between the plugin's enums and booleans and the module's own enums. The constructor
 * subscribes to nine module callbacks and re-raises each one as a .NET event with this adapter as
 * the sender, packing multi-argument callbacks into event-args objects. Disposal removes the same
 * nine handlers and then disposes the module, so the adapter owns the module's lifetime from
 * construction onward.
 */
using ZenteRix.Api.Core.Diagnostics;
using ZenteRix.Api.Core.System;
using ZenteRix.Plugins.Recorders.Common.SessionDetails;
using ZenteRix.Plugins.Recorders.Interfaces;
using SELNEVO.ATLAS.Recording;
using System;
using System.Collections.Generic;

namespace ZenteRix.Plugins.Recorders
{
    internal class A9RecorderAdapterBase : DisposableBase, IA9RecorderAdapter
    {
        /// <summary>
        /// The wrapped module, assigned once in the constructor; every member delegates to it, and
        /// it is disposed together with the adapter.
        /// </summary>
        private readonly IRecorderModule recorder;

        /// <summary>
        /// Subscribing here, before any listener attaches to this adapter's events, means callbacks
        /// raised before then reach the null-conditional invokes below and are dropped.
        /// </summary>
        public A9RecorderAdapterBase(IRecorderModule recorder)
        {
            this.recorder = recorder;
            this.recorder.OnStatusChanged += OnRecorderStateChanged;
            this.recorder.OnMissingPGV += OnRecorderMissingPGV;
            this.recorder.OnPGVLoaded += OnRecorderPGVLoaded;
            this.recorder.OnMissingPUL += OnRecorderMissingPUL;
            this.recorder.OnMissingConfig += OnRecorderMissingConfig;
            this.recorder.OnMissingConfigFound += OnRecorderMissingConfigFound;
            this.recorder.OnRecorderFeedback += HandleOnRecorderFeedback;
            this.recorder.OnUnitLoggingQuestion += OnRecorderUnitLoggingQuestion;
            this.recorder.OnOffloadProgress += OnOffloadProgress;
        }

        public event EventHandler<uint> OnConfigMissing;

        public event EventHandler<uint> OnMissingConfigFound;

        public event EventHandler<string> OnRecorderFeedback;

        public event EventHandler<string> OnMissingPUL;

        public event EventHandler<string> OnUnitLoggingQuestion;

        public event EventHandler<string> OnPGVLoaded;

        public event EventHandler<MissingPgvEventArgs> OnPGVMissing;

        public event EventHandler<RecordStateChangeEventArgs> OnStatusChanged;

        public event EventHandler<OffloadProgressEventArgs> OnOffloadProgressChanged;

        public bool AutoRecordAvailable
        {
            get { return this.recorder.AutoRecordAvailable; }
        }

        public SELNEVO.Core.SessionKey SessionKey
        {
            // Casts the module's session key to the core session key type before returning it.
            get { return (SELNEVO.Core.SessionKey)this.recorder.SessionKey; }
        }

        public void DeleteSessionDetail(string sessionDetailName)
        {
            this.recorder.RemoveSessionDetail(sessionDetailName);
        }

        public void DestroyDataRecorder()
        {
            this.recorder.DestroyDataRecorder();
        }

        /// <summary>
        /// Maps the module's source enum onto the plugin enum; this is the reverse of
        /// UpdateSessionDetailsSource.
        /// </summary>
        public SessionDetailsSource GetCurrentSessionDetailsSource()
        {
            var recorderSessionDetailsSource = this.recorder.SessionDetailsFrom;
            switch (recorderSessionDetailsSource)
            {
                case DetailsFrom.INCIDENT:
                    return SessionDetailsSource.Incident;
                case DetailsFrom.EVENT:
                    return SessionDetailsSource.Event;
                case DetailsFrom.RECORDSESSION:
                    // The module's record-session source is reported to the plugin as Release.
                    return SessionDetailsSource.Release;
                // Any value other than the three listed is reported as Incident, so Incident does
                // not prove the module actually holds INCIDENT.
                default:
                    return SessionDetailsSource.Incident;
            }
        }

        public IList<SELNEVO.ATLAS.Recording.SessionDetail> GetSessionDetails()
        {
            return this.recorder.GetSessionDetails();
        }

        public bool SetSQLRaceConnection(Guid recorderId, string dbEngine, string dataSource, string connectionIdentifier, string connectionString, bool deleteSessionOnClose)
        {
            return this.recorder.SetSQLRaceConnection(recorderId, dbEngine, dataSource, connectionIdentifier, connectionString, deleteSessionOnClose);
        }

        public string GetSQLRaceConnection()
        {
            return recorder.GetSQLRaceConnection();
        }

        public bool IsRecordStopInProgress()
        {
            return this.recorder.IsRecordStopInProgress();
        }

        /// <summary>
        /// Exposes the raw module, which lets callers reach it without going through the adapter's
        /// event translation.
        /// </summary>
        public IRecorderModule Recorder
        {
            get { return this.recorder; }
        }

        public bool SetAutoRecordEnabled(bool value)
        {
            return this.recorder.SetAutoRecordEnabled(value);
        }

        public void SetDefaultMissingConfigResponse(bool wait)
        {
            // true maps to MISSINGCONFIG_ALWAYS and false to MISSINGCONFIG_IGNORE; A9RecorderBase
            // passes its warn-on-missing-config setting here.
            MissingConfigResponse missingConfigResponse = wait ? MissingConfigResponse.MISSINGCONFIG_ALWAYS : MissingConfigResponse.MISSINGCONFIG_IGNORE;
            this.recorder.SetDefaultMissingConfigResponse(missingConfigResponse);
        }

        public void SetMissingConfigResponse(uint id, bool retry)
        {
            // Answers a single pending missing-config or missing-PGV id: retry true gives
            // MISSINGCONFIG_RETRY, false gives MISSINGCONFIG_IGNORE.
            MissingConfigResponse missingConfigResponse = retry ? MissingConfigResponse.MISSINGCONFIG_RETRY : MissingConfigResponse.MISSINGCONFIG_IGNORE;
            this.recorder.SetMissingConfigResponse(id, missingConfigResponse);
        }

        /// <summary>
        /// Sets both the module's default and its current unit-logging answer to
        /// UNITLOGGING_ALWAYS, so questions are answered the same way until SetUnitLoggingResponse
        /// changes it.
        /// </summary>
        public void SetDefaultUnitLoggingResponse()
        {
            this.recorder.SetDefaultUnitLoggingResponse(UnitLoggingResponse.UNITLOGGING_ALWAYS);
            this.recorder.SetUnitLoggingResponse(UnitLoggingResponse.UNITLOGGING_ALWAYS);
        }

        public void SetUnitLoggingResponse(bool interuptResponse)
        {
            // true maps to UNITLOGGING_RESPONSE; false sends the enum's default value rather than
            // a named member.
            UnitLoggingResponse unitLoggingResponse = interuptResponse ? UnitLoggingResponse.UNITLOGGING_RESPONSE : default(UnitLoggingResponse);
            this.recorder.SetUnitLoggingResponse(unitLoggingResponse);
        }

        public void SetSessionDetail(string sessionDetailName, string sessionDetailValue)
        {
            this.recorder.SetSessionDetail(sessionDetailName, sessionDetailValue);
        }

        public void SetSessionIdentifier(string sessionIdentifier)
        {
            this.recorder.SetSessionIdentifier(sessionIdentifier);
        }

        /// <summary>
        /// The base version ignores the folder and reports success; subclasses override it to apply
        /// the folder.
        /// </summary>
        public virtual bool SetExportFolder(string exportFolder)
        {
            return true;
        }

        public void StartRecording()
        {
            this.recorder.StartRecording();
        }

        public void StopRecording()
        {
            this.recorder.StopRecording();
        }

        public void UpdateSessionDetailsSource(SessionDetailsSource sessionDetailsSource)
        {
            // A value outside the three cases leaves the module's current source unchanged.
            switch (sessionDetailsSource)
            {
                case SessionDetailsSource.Incident:
                    this.recorder.SessionDetailsFrom = DetailsFrom.INCIDENT;
                    break;
                case SessionDetailsSource.Event:
                    this.recorder.SessionDetailsFrom = DetailsFrom.EVENT;
                    break;
                case SessionDetailsSource.Release:
                    this.recorder.SessionDetailsFrom = DetailsFrom.RECORDSESSION;
                    break;
            }
        }

        /// <summary>
        /// Detaches the same nine handlers the constructor attached, so the module no longer holds
        /// references to this adapter, and then disposes the module through IDisposable.
        /// </summary>
        protected override void OnDisposeManagedResources()
        {
            this.recorder.OnStatusChanged -= OnRecorderStateChanged;
            this.recorder.OnMissingPGV -= OnRecorderMissingPGV;
            this.recorder.OnOffloadProgress -= OnOffloadProgress;
            this.recorder.OnPGVLoaded -= OnRecorderPGVLoaded;
            this.recorder.OnMissingPUL -= OnRecorderMissingPUL;
            this.recorder.OnMissingConfig -= OnRecorderMissingConfig;
            this.recorder.OnMissingConfigFound -= OnRecorderMissingConfigFound;
            this.recorder.OnRecorderFeedback -= HandleOnRecorderFeedback;
            this.recorder.OnUnitLoggingQuestion -= OnRecorderUnitLoggingQuestion;
            ((IDisposable)this.recorder).Dispose();
        }

        /// <summary>
        /// Packs the module's two callback arguments into one OffloadProgressEventArgs for the .NET
        /// event.
        /// </summary>
        private void OnOffloadProgress(int percentage, string message)
        {
            this.OnOffloadProgressChanged?.Invoke(this, new OffloadProgressEventArgs(percentage, message));
        }

        private void OnRecorderMissingConfig(uint configID)
        {
            this.OnConfigMissing?.Invoke(this, configID);
        }

        private void OnRecorderMissingConfigFound(uint configID)
        {
            this.OnMissingConfigFound?.Invoke(this, configID);
        }

        private void HandleOnRecorderFeedback(string message)
        {
            this.OnRecorderFeedback?.Invoke(this, message);
        }

        /// <summary>
        /// Id and description are packed into MissingPgvEventArgs so that listeners can key popups
        /// by the id.
        /// </summary>
        private void OnRecorderMissingPGV(uint pgvConfigId, string pgvDescription)
        {
            this.OnPGVMissing?.Invoke(this, new MissingPgvEventArgs(pgvConfigId, pgvDescription));
        }

        /// <summary>
        /// Only the checksum is forwarded; the appID argument is not passed on to listeners.
        /// </summary>
        private void OnRecorderMissingPUL(uint appID, string checksum)
        {
            this.OnMissingPUL?.Invoke(this, checksum);
        }

        private void OnRecorderUnitLoggingQuestion(string message)
        {
            this.OnUnitLoggingQuestion?.Invoke(this, message);
        }

        private void OnRecorderPGVLoaded(string pgvDescription)
        {
            this.OnPGVLoaded?.Invoke(this, pgvDescription);
        }

        /// <summary>
        /// ToRecorderState converts the module's state into the plugin's RecorderState before it is
        /// wrapped for listeners.
        /// </summary>
        private void OnRecorderStateChanged(RecorderState state)
        {
            this.OnStatusChanged?.Invoke(this, new RecordStateChangeEventArgs(state.ToRecorderState()));
        }
    }
}
