/*
 * Code-behind for the recorder's WPF user control; its constructor only loads the XAML-defined
 * content through InitializeComponent.
 */
using System.Windows.Controls;

namespace ZenteRix.Plugins.USBLoggerRecorder.Recorder
{
    /// <summary>
    /// Interaction logic for UsbLoggerRecorderView.xaml
    /// </summary>
    public partial class UsbLoggerRecorderView : UserControl
    {
        public UsbLoggerRecorderView()
        {
            InitializeComponent();
        }
    }
}
