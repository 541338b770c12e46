/*
 * Code-behind for the file telemetry recorder view; its constructor only loads the XAML layout.
 */
using ZenteRix.Api.Core;
using System.Windows;
using System.Windows.Controls;

namespace ZenteRix.Plugins.Recorders.FileTelemetry
{
    internal partial class FileTelemetryRecorderView : UserControl
    {
        public FileTelemetryRecorderView()
        {
            InitializeComponent();
        }
    }
}
