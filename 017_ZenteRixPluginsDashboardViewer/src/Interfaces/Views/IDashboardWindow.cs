/*
 * Marker interface that ties the dashboard window to the platform IWindow contract.
 */
using ZenteRix.Api.Presentation.Windows;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Threading;

namespace ZenteRix.Plugins.Dashboard.Viewer.Interfaces.Views
{
    internal interface IDashboardWindow : IWindow
    {
    }
}
