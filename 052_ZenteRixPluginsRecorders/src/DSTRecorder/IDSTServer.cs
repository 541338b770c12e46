/*
 * Describes a data server by display name, server name and offline state.
 */
using ZenteRix.Api.Presentation.ViewModels;

namespace ZenteRix.Plugins.Recorders.DSTRecorder
{
    interface IDSTServer
    {
        string DisplayName { get; set; }
        bool IsOffline { get; set; }
        string ServerName { get; set; }
    }
}
