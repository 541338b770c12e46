/*
 * Code-behind that only loads the control's XAML-defined content.
 */
using System.Windows.Controls;

namespace ZenteRix.Plugins.Recorders.DSTRecorder
{
    internal partial class DSTRecorderView : UserControl
    {
        public DSTRecorderView()
        {
            InitializeComponent();
        }
    }
}
