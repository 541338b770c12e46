/*
 * Code-behind for a recorder item control that loads its XAML and subscribes to its own
 * DataContextChanged event.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;

namespace ZenteRix.Plugins.SessionBrowser.Views
{
    /// <summary>
    /// Interaction logic for RecorderItemView.xaml
    /// </summary>
    internal partial class RecorderItemView : UserControl
    {
        public RecorderItemView()
        {
            InitializeComponent();
            // The control subscribes to its own event, so the handler lives exactly as long as the
            // control.
            DataContextChanged += RecorderItemView_DataContextChanged;
        }

        private void RecorderItemView_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
        }
    }

}
