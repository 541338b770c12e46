/*
 * Code-behind that only loads the view's layout defined in XAML.
 */
using System.Windows.Controls;

namespace ZenteRix.Plugins.TCPListenerRecorder.Recorder
{
    internal partial class TCPListenerRecorderView : UserControl
    {
        public TCPListenerRecorderView()
        {
            InitializeComponent();
        }
    }
}
