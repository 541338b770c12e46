// Stand-in for ActiproSoftware.Windows.Controls.Docking.DocumentWindow (Actipro WPF controls): a docking window shown in the document container in the middle of its host.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace ActiproSoftware.Windows.Controls.Docking
{
    public class DocumentWindow : DockingWindow
    {
        public DocumentWindow()
        {
            ContentHost.SetBinding(ContentPresenter.ContentProperty, new Binding(nameof(Content)) { Source = this });
            ContentHost.SetBinding(ContentPresenter.ContentTemplateProperty, new Binding(nameof(ContentTemplate)) { Source = this });
            ContentHost.SetBinding(VisibilityProperty, new Binding(nameof(IsSelected)) { Source = this, Converter = new BooleanToVisibilityConverter() });
        }

        internal override DockingMenuKind MenuKind => DockingMenuKind.DocumentTabContextMenu;

        /// <summary>
        /// Shows the window's content in the document container, visible while the window is selected; it goes with
        /// the window from container to container, so the content's views are made once.
        /// </summary>
        internal ContentPresenter ContentHost { get; } = new ContentPresenter();
    }
}
