using ZenteRix.Api.Core.Presentation;
using ZenteRix.Api.Presentation.Windows;

namespace ZenteRix.Api.Presentation.Dialogs
{
    /// <summary>
    /// Base of a message dialog's view model: its icon, title and message, and the result the dialog closed with.
    /// </summary>
    public abstract class MessageDialogViewModelBase : BindableBase
    {
        private string imageSource;
        private string title;
        private string message;

        /// <summary>
        /// The pack URI of the dialog's icon.
        /// </summary>
        public string ImageSource
        {
            get => imageSource;
            set => SetProperty(ref imageSource, value);
        }

        public string Title
        {
            get => title;
            set => SetProperty(ref title, value);
        }

        public string Message
        {
            get => message;
            set => SetProperty(ref message, value);
        }

        /// <summary>
        /// The result the dialog closed with; None while it is open.
        /// </summary>
        public DialogResult DialogResult { get; private set; } = DialogResult.None;

        /// <summary>
        /// Keeps the result and closes the dialog's window.
        /// </summary>
        protected void CloseWithResult(IWindow window, DialogResult dialogResult)
        {
            DialogResult = dialogResult;
            window?.Close();
        }
    }
}
