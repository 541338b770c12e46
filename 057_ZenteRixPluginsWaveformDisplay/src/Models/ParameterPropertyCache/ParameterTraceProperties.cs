/*
 * Takes a snapshot of a parameter controller's display settings so that rendering can read plain
 * properties instead of the live controller. On construction and on each
 * SyncPropertiesWithSession, it searches all session containers for the composite session whose
 * key matches the parameter's and remembers that session and its container. SyncProperties then
 * copies the controller's values, taking colour and hidden state from session settings when more
 * than one session in the container is enabled. The object listens for composite session unloads
 * and disposes itself when its own session goes. After disposal the controller reference is null,
 * so syncing does nothing and FormatValue returns an empty string.
 */
#region Using Directives

using ZenteRix.Api.Core;
using ZenteRix.Api.Core.System;
using ZenteRix.Api.Data.Parameters;
using ZenteRix.Api.Data.Sessions;
using ZenteRix.Api.Presentation;

using System;
using System.Linq;
#endregion

namespace ZenteRix.Plugins.WaveformDisplay.Models.ParameterPropertyCache
{
    internal sealed class ParameterTraceProperties : DisposableBase, IParameterTraceProperties
    {
        private readonly ISessionService sessionService;
        private IParameterController parameterController;
        private ICompositeSessionController session;
        private ICompositeSessionContainerController set;

        public ParameterTraceProperties(ISessionService sessionService, IParameterController parameterController)
        {
            this.sessionService = sessionService;
            this.parameterController = parameterController;
            this.SyncSession();
        }

        public string AdditionalMarkers { get; private set; }

        public bool ClipTrace { get; private set; }

        public double CriticalMaximum { get; private set; }

        public double CriticalMinimum { get; private set; }

        public AtlasColor DisplayColour { get; private set; }

        public double DisplayMaximum { get; private set; }

        public double DisplayMinimum { get; private set; }

        public double DistributionMaximum { get; private set; }

        public double DistributionMinimum { get; private set; }

        public string FormatString { get; private set; }

        public bool InterpolateBetweenSamples { get; private set; }

        public bool IsHidden { get; private set; }

        public bool IsPrimary { get; private set; }

        public bool IsSelected { get; private set; }

        public LineStyle LineStyle { get; private set; }

        public Guid ParameterInstanceId { get; private set; }

        public bool ShowCriticalLimits { get; private set; }

        public bool ShowUnits { get; private set; }

        public bool ShowWarningLimits { get; private set; }

        public TraceLineStyle TraceStyle { get; private set; }

        public int TraceWidth { get; private set; }

        public string Units { get; private set; }

        public double WarningMaximum { get; private set; }

        public double WarningMinimum { get; private set; }

        public ParameterYScaleMode YScaleMode { get; private set; }

        public string FormatValue(object unformattedValue)
        {
            if (!this.TryGetParameterControllerCopy(out var pc)) return string.Empty;

            return pc.FormatValue(unformattedValue);
        }

        public void SyncProperties()
        {
            if (!this.TryGetParameterControllerCopy(out var pc)) return;

            this.ParameterInstanceId = pc.InstanceIdentifier;
            this.DisplayMaximum = pc.DisplayMaximum;
            this.DisplayMinimum = pc.DisplayMinimum;
            this.DistributionMaximum = pc.DistributionMaximum;
            this.DistributionMinimum = pc.DistributionMinimum;
            this.IsSelected = pc.IsSelected;
            this.ShowCriticalLimits = pc.ShowCriticalLimits;
            this.ClipTrace = pc.ClipTrace;
            this.ShowWarningLimits = pc.ShowWarningLimits;
            this.CriticalMaximum = pc.CriticalMaximum;
            this.CriticalMinimum = pc.CriticalMinimum;
            this.WarningMaximum = pc.WarningMaximum;
            this.WarningMinimum = pc.WarningMinimum;
            this.AdditionalMarkers = pc.AdditionalMarkers;
            this.YScaleMode = pc.YScaleMode;
            this.Units = pc.Units;
            this.ShowUnits = pc.ShowUnits;
            this.FormatString = pc.FormatString;
            this.InterpolateBetweenSamples = pc.InterpolateBetweenSamples;
            this.IsPrimary = pc.IsPrimary;

            // Copied to a local so that the colour and hidden checks below use one session value.
            var session = this.session;
            // The session colour is used only when a session was found, rainbow mode is off and at
            // least two sessions in the container are enabled; otherwise the parameter's own
            // colour applies. SyncSession assigns set together with session, so set is non-null
            // whenever session is.
            if (session == null || session.RainbowModeEnabled || this.set.CompositeSessions.Count(cs => cs.Enabled) <= 1)
            {
                this.DisplayColour = pc.Color;
            }
            else
            {
                this.DisplayColour = session.Color;
            }

            // The conditional operator binds more loosely than ||, so the whole OR chain picks the
            // branch: with a session, trace visibility off and two or more enabled sessions, the
            // trace is hidden; otherwise the parameter's own IsHidden applies.
            this.IsHidden = session == null || session.TraceVisibility || this.set.CompositeSessions.Count(cs => cs.Enabled) <= 1 ? pc.IsHidden : true;

            // These keys match the TraceStyle, LineStyle and TraceWidth constants of
            // WellKnownParameterPropertyNames.
            this.TraceStyle = pc.GetValue<TraceLineStyle>("TraceStyle");
            this.LineStyle = pc.GetValue<LineStyle>("LineStyle");
            this.TraceWidth = pc.GetValue<int>("TraceWidth");
        }

        public void SyncPropertiesWithSession()
        {
            this.SyncSession();
            this.SyncProperties();
        }

        protected override void OnDisposeManagedResources()
        {
            this.set = null;
            this.session = null;

            this.parameterController = null;

            this.sessionService.CompositeSessionUnloaded -= this.SessionServiceCompositeSessionUnloaded;
        }

        private void SessionServiceCompositeSessionUnloaded(object sender, CompositeSessionRemovedEventArgs e)
        {
            var k = e.CompositeSessionInstanceIdentifier;

            // Only the session this object currently tracks triggers disposal; unloads of other
            // sessions are ignored.
            if (k == this.session?.InstanceIdentifier)
            {
                this.Dispose();
            }
        }

        private void SyncSession()
        {
            if (!this.TryGetParameterControllerCopy(out var pc)) return;

            // Searches the containers in order and takes the first one holding a session with the
            // parameter's CompositeSessionKey; if none matches, the previous session and container
            // are kept.
            var found = this.sessionService.CompositeSessionContainerControllers.Select(csc => new { csc, session = csc.CompositeSessions.FirstOrDefault(s => s.Key == pc.CompositeSessionKey) }).FirstOrDefault(r => r.session != null);
            if (found == null) return;

            if (found.session != this.session)
            {
                // Subscribes only when the first session is found, so a later switch to another
                // session does not add a second handler.
                if (this.session == null)
                {
                    this.sessionService.CompositeSessionUnloaded += this.SessionServiceCompositeSessionUnloaded;
                }

                this.session = found.session;
            }

            if (found.csc != this.set)
            {
                this.set = found.csc;
            }
        }

        /// <summary>
        /// Copies the field once so that the caller works on one reference even if disposal clears
        /// the field meanwhile.
        /// </summary>
        private bool TryGetParameterControllerCopy(out IParameterController pc)
        {
            pc = this.parameterController;

            return pc != null;
        }
    }
}
