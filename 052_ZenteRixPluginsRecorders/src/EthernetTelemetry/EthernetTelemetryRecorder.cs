/*
 * Builds the Ethernet telemetry recorder by creating the native recorder through the
 * SELNEVO.ATLAS.Recording factory, wrapping it in an EthernetTelemetryRecorderAdapter and passing
 * the adapter to the base through SetRecorder. All logging, dialog and configuration dependencies
 * go to EthernetRecorderBase unchanged.
 */
using ZenteRix.Api.Presentation;
using ZenteRix.Api.Presentation.Dialogs;
using SELNEVO.ATLAS.Recording;
using ZenteRix.Api.Recorders;
using ILogger = ZenteRix.Api.Core.Diagnostics.ILogger;
using ZenteRix.Api.Configuration;
using ZenteRix.Plugins.Recorders.Interfaces;

namespace ZenteRix.Plugins.Recorders.EthernetTelemetry;

internal sealed class EthernetTelemetryRecorder : EthernetRecorderBase, IEthernetTelemetryRecorder
{
    /// <summary>
    /// A fixed GUID exposed to the assembly as a static value of this recorder type.
    /// </summary>
    internal static readonly Guid UniqueId = new("{19D2AB20-D76B-4B7D-9BB6-4A9D02C41564}");

    public EthernetTelemetryRecorder(
        ILogger logger,
        IRecorderBaseDependencies recorderBaseDependencies,
        IDispatcherSchedulerProvider dispatcherSchedulerProvider,
        IDialogProvider dialogProvider,
        ILegacyConfigurationService legacyConfigurationService)
        : base(logger, recorderBaseDependencies, dispatcherSchedulerProvider, dialogProvider,
            legacyConfigurationService)
    {
        var recorderAdapter = new EthernetTelemetryRecorderAdapter(SELNEVO.ATLAS.Recording.Recorders.CreateEthernetTelemetryRecorder());
        SetRecorder(recorderAdapter);
    }
}
