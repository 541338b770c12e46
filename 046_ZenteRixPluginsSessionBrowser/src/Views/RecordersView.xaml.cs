/*
 * Code-behind for the recorders control; it only loads its XAML.
 */
using ZenteRix.Plugins.SessionBrowser.Interfaces;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Controls;
using ZenteRix.Api.Core.Autofac;

namespace ZenteRix.Plugins.SessionBrowser.Views
{
    /// <summary>
    /// Interaction logic for RecordersView.xaml
    /// </summary>
    internal partial class RecordersView : UserControl
    {
        public RecordersView()
        {
            InitializeComponent();
        }
    }
}
