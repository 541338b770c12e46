/*
 * Ethernet offload recorder: the constructor creates a library offload recorder, wraps it in an
 * EthernetOffloadRecorderAdapter and installs it with SetRecorder, and the rest of the behaviour
 * comes from EthernetRecorderBase.
 */
using ZenteRix.Api.Configuration;
using ZenteRix.Api.Core.Diagnostics;
using ZenteRix.Api.Presentation;
using ZenteRix.Api.Presentation.Dialogs;
using ZenteRix.Api.Recorders;
using ZenteRix.Plugins.Recorders.Interfaces;
using SELNEVO.ATLAS.Recording;
using System;
using System.Diagnostics.CodeAnalysis;

namespace ZenteRix.Plugins.Recorders.EthernetTelemetry
{
    [ExcludeFromCodeCoverage]
    internal sealed class EthernetOffloadRecorder : EthernetRecorderBase, IEthernetOffloadRecorder
    {
        #region Constructors

        public EthernetOffloadRecorder(ILogger logger, IRecorderBaseDependencies recorderBaseDependencies, IDispatcherSchedulerProvider dispatcherSchedulerProvider, IDialogProvider dialogProvider,
            ILegacyConfigurationService legacyConfigurationService) : base(logger, recorderBaseDependencies, dispatcherSchedulerProvider, dialogProvider, legacyConfigurationService)
        {
            var adapter = new EthernetOffloadRecorderAdapter(SELNEVO.ATLAS.Recording.Recorders.CreateEthernetOffloadRecorder());

            SetRecorder(adapter);
        }

        #endregion Constructors

        #region Properties

        /// <summary>
        /// Overrides the base to report auto record as unavailable for this recorder.
        /// </summary>
        public override bool AutoRecordAvailable => false;

        #endregion Properties

        #region Fields

        /// <summary>
        /// A fixed static identifier, the same for every instance of this recorder type.
        /// </summary>
        internal static readonly Guid UniqueId = new Guid("{AD35A762-0EB5-4336-B8EB-FEB645E0937F}");

        #endregion Fields
    }
}
