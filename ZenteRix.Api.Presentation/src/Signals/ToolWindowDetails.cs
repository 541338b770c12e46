using System;
using ZenteRix.Api.Presentation.Views;

namespace ZenteRix.Api.Presentation.Signals
{
    /// <summary>
    /// A plug-in's tool window to show: the plug-in, its view (by type name) and the title, docked side
    /// and width it opens with.
    /// </summary>
    public sealed class ToolWindowDetails
    {
        public ToolWindowDetails(Guid pluginIdentifier, IView view, string viewTypeName, string defaultTitle, Position defaultDockPosition,
            int defaultWidth)
        {
            PluginIdentifier = pluginIdentifier;
            View = view;
            ViewTypeName = viewTypeName;
            DefaultTitle = defaultTitle;
            DefaultDockPosition = defaultDockPosition;
            DefaultWidth = defaultWidth;
        }

        public Guid PluginIdentifier { get; }

        public IView View { get; }

        public string ViewTypeName { get; }

        public string DefaultTitle { get; }

        public Position DefaultDockPosition { get; }

        public int DefaultWidth { get; }
    }
}
