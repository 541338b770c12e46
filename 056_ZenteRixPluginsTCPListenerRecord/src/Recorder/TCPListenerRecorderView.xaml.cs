using System.Windows.Controls;

namespace ZenteRix.Plugins.TCPListenerRecorder.Recorder
{
    internal partial class TCPListenerRecorderView : UserControl
    {
        public TCPListenerRecorderView()
        {
            // The view has no content of its own; nothing is bound here.
            InitializeComponent();
        }
    }
}
