/*
 * Code-behind for the quick access window; its constructor only loads the XAML-defined content,
 * and the container creates it once.
 */
using System.Windows;
using ZenteRix.Platform.Presentation.Wpf;
using ZenteRix.Plugins.QuickAccess.Input;
using ZenteRix.Plugins.QuickAccess.Interfaces;

namespace ZenteRix.Plugins.QuickAccess.Views
{
    public partial class QuickAccessWindow : AtlasWindow, IQuickAccessWindow
    {
        public QuickAccessWindow()
        {
            InitializeComponent();
        }
    }
}// namespace
