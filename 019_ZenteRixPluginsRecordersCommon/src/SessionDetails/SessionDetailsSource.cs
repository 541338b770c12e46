/*
 * Lists where session details come from. The TypeConverter attribute routes value conversion
 * through EnumDescriptionTypeConverter, and each member carries a Description with its display
 * text, such as "Manual Entry" for ManualEntry or "VSC/VPC" for VSC_VPC, whose identifier cannot
 * contain a slash.
 */
namespace ZenteRix.Plugins.Recorders.Common.SessionDetails
{
    using System.ComponentModel;

    [TypeConverter(typeof(EnumDescriptionTypeConverter))]
    public enum SessionDetailsSource
    {
        [Description("Data Server")]
        DataServer,
        [Description("Logging Config")]
        LoggingConfig,
        [Description("Manual Entry")]
        ManualEntry,
        [Description("Broker")]
        Broker,
        [Description("Session Details Control")]
        SessionDetailsControl,
        [Description("Recorder")]
        Recorder,
        [Description("Live Data Session")]
        LiveDataSession,
        [Description("Recorder Default")]
        RecorderDefault,
        [Description("Automatically On All")]
        AutomaticallyOnAll,
        [Description("Manual On All")]
        ManualOnAll,
        [Description("Incident")]
        Incident,
        [Description("Event")]
        Event,
        [Description("Release")]
        Release,
        [Description("VSC")]
        VSC,
        [Description("VSC/VPC")]
        VSC_VPC,
        [Description("ECU")]
        Ecu

    }
}
