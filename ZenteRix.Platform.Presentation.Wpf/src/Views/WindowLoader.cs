using ZenteRix.Api.Presentation;
using ZenteRix.Api.Presentation.Views;
using ZenteRix.Api.Presentation.Windows;

namespace ZenteRix.Platform.Presentation.Wpf.Views
{
    /// <summary>
    /// <see cref="IWindowLoader"/>: creates the registered window through the view factory and shows it.
    /// </summary>
    public sealed class WindowLoader : IWindowLoader
    {
        private readonly IViewFactory viewFactory;

        public WindowLoader(IViewFactory viewFactory)
        {
            this.viewFactory = viewFactory;
        }

        public IWindow ShowEventFilterWindow()
        {
            return Load("EventFilterWindow");
        }

        public IWindow ShowErrorFilterWindow()
        {
            return Load("ErrorFilterWindow");
        }

        public IWindow Load(string windowName)
        {
            var window = viewFactory.CreateView<IWindow>(windowName);
            window?.Show();
            return window;
        }
    }
}
