using ZenteRix.Api.Core.Autofac;
using ZenteRix.Plugins.SessionBrowser.Interfaces;
using ZenteRix.Plugins.SessionBrowser.Properties;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;

namespace ZenteRix.Plugins.SessionBrowser.Views
{
    /// <summary>
    /// Interaction logic for RecorderEditorView.xaml
    /// </summary>
    public partial class RecorderEditorView : UserControl
    {
       /// <summary>
        /// Initializes a new instance of the <see cref="RecorderEditorView"/> class.
        /// </summary>
        public RecorderEditorView()
        {
            // Only loads the XAML; the content of RecorderEditorContainer is supplied from outside
            // this class.
            this.InitializeComponent();
        }
    }
}
