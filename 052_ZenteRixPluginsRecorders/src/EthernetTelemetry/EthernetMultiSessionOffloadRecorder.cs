/*
 * Wraps the recording library's Ethernet multi-session offload recorder in an adapter and forwards
 * session listing, progress queries and session selection to it. The constructor builds the
 * adapter with the signal bus and registers it through SetRecorder. Every member below casts
 * RecorderAdapter back to the concrete adapter, so it relies on that registration having happened
 * first.
 */
using ZenteRix.Api;
using ZenteRix.Api.Configuration;
using ZenteRix.Api.Core.Diagnostics;
using ZenteRix.Api.Presentation;
using ZenteRix.Api.Presentation.Dialogs;
using ZenteRix.Api.Recorders;
using ZenteRix.Plugins.Recorders.EthernetTelemetry.Models;
using ZenteRix.Plugins.Recorders.Interfaces;
using SELNEVO.ATLAS.Recording;
using System;
using System.Collections.Generic;

namespace ZenteRix.Plugins.Recorders.EthernetTelemetry
{
    internal sealed class EthernetMultiSessionOffloadRecorder : EthernetRecorderBase, IEthernetMultiSessionOffloadRecorder
    {
        internal static readonly Guid UniqueId = new Guid("{E9E62ADA-81CB-4D7D-995A-4FF1A6A76F6B}");

        public EthernetMultiSessionOffloadRecorder(ILogger logger, IRecorderBaseDependencies recorderBaseDependencies, IDispatcherSchedulerProvider dispatcherSchedulerProvider, IDialogProvider dialogProvider, ILegacyConfigurationService legacyConfigurationService) : base(logger, recorderBaseDependencies, dispatcherSchedulerProvider, dialogProvider, legacyConfigurationService)
        {
            EthernetMultiSessionOffloadRecorderAdapter recorderAdapter = new EthernetMultiSessionOffloadRecorderAdapter(SELNEVO.ATLAS.Recording.Recorders.CreateEthernetMultiSessionOffloadRecorder(), recorderBaseDependencies.SignalBus);
            this.SetRecorder(recorderAdapter);
        }

        /// <summary>
        /// Auto-record is reported as unavailable for this recorder.
        /// </summary>
        public override bool AutoRecordAvailable => false;

        /// <summary>
        /// Returns the adapter's own list instance, so callers see whatever the adapter currently
        /// holds.
        /// </summary>
        public IList<OffloadSession> Sessions
        {
            get
            {
                return ((EthernetMultiSessionOffloadRecorderAdapter)this.RecorderAdapter).Sessions;
            }
        }

        /// <summary>
        /// The integer comes straight from the adapter for the session identified by units, type
        /// and sessionId.
        /// </summary>
        public int GetProgressInfo(string units, string type, ushort sessionId)
        {
            return ((EthernetMultiSessionOffloadRecorderAdapter)this.RecorderAdapter).GetProgressInfo(units, type, sessionId);
        }

        /// <summary>
        /// Returns nothing; any sessions found surface through the adapter, such as its Sessions
        /// list.
        /// </summary>
        public void GetSessionsToOffload(string recorderName)
        {
            ((EthernetMultiSessionOffloadRecorderAdapter)this.RecorderAdapter).GetSessionsToOffload(recorderName);
        }

        public void UpdateOffloadSessionSelectedState(string type, string unit, ushort sessionId, bool isSelected)
        {
            ((EthernetMultiSessionOffloadRecorderAdapter)this.RecorderAdapter).UpdateOffloadSessionSelectedState(type, unit, sessionId, isSelected);
        }
    }
}
