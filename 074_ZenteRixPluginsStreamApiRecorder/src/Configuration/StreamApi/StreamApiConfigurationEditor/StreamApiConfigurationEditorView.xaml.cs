/*
 * Editor dialog window whose IWindow members each forward to the matching member of the WPF
 * Window. Closing is intercepted, so the window hides instead of closing and then runs
 * ClosedAction, which lets the same instance be shown again.
 */
using System;
using System.Windows;
using ZenteRix.Api.Presentation.Views;
using ZenteRix.Api.Presentation.Windows;

namespace ZenteRix.Plugins.StreamApiRecorder.Configuration.StreamApi.StreamApiConfigurationEditor
{
    /// <summary>
    /// Interaction logic for StreamApiConfigurationEditorView.xaml
    /// </summary>
    public partial class StreamApiConfigurationEditorView : Window, IWindow
    {
        public StreamApiConfigurationEditorView()
        {
            InitializeComponent();

            // Subscribed once in the constructor, so every close request, including one made
            // through IWindow.Close, ends up in HandleClosing.
            Closing += this.HandleClosing;
        }

        public Action ClosedAction { get; set; }
        public Action LoadedAction { get; set; }

        private void HandleClosing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Cancelling keeps the window alive, because WPF does not allow a closed window to be
            // shown again. As a result, the Closed event, and so IWindow.Closed, is not raised on
            // this path.
            e.Cancel = true;
            Hide();
            this.ClosedAction?.Invoke();
        }

        #region Implementation of IView

        object IView.DataContext
        {
            get => this.DataContext;
            set => this.DataContext = value;
        }

        #endregion

        #region Implementation of IWindow

        /// <summary>
        /// Handlers added through IWindow attach directly to the WPF Window's Closed event.
        /// </summary>
        event EventHandler IWindow.Closed
        {
            add => this.Closed += value;
            remove => this.Closed -= value;
        }

        Window IWindow.Owner
        {
            get
            {
                return this.Owner;
            }
            set
            {
                this.Owner = value;
            }
        }

        string IWindow.Title => this.Title;

        System.Windows.Threading.Dispatcher IWindow.Dispatcher => this.Dispatcher;

        double IWindow.Height
        {
            get => this.Height;
            set => this.Height = value;
        }

        double IWindow.Left
        {
            get => this.Left;
            set => this.Left = value;
        }

        double IWindow.Top
        {
            get => this.Top;
            set => this.Top = value;
        }

        double IWindow.Width
        {
            get => this.Width;
            set => this.Width = value;
        }
        WindowState IWindow.WindowState
        {
            get => this.WindowState;
            set => this.WindowState = value;
        }

        bool IWindow.Activate()
        {
            return this.Activate();
        }

        /// <summary>
        /// This goes through Closing like any other close, so it hides the window rather than
        /// closing it.
        /// </summary>
        void IWindow.Close()
        {
            this.Close();
        }

        void IWindow.Show()
        {
            this.Show();
        }

        bool? IWindow.ShowDialog()
        {
            return this.ShowDialog();
        }

        #endregion
    }
}
