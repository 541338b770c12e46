/*
 * WPF control for the SysMon folder settings; its constructor only loads the XAML layout.
 */
using System.Windows;
using System.Windows.Controls;

namespace ZenteRix.Plugins.Recorders.Configuration
{
    partial class SysMonFolderConfigurationView : UserControl
    {
        public SysMonFolderConfigurationView()
        {
            InitializeComponent();
        }
    }
}
