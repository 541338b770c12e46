// Stand-in for ActiproSoftware.Windows.Controls.Docking.TabbedMdiContainer (Actipro WPF controls): the tabbed container of document windows in the middle of a host.
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace ActiproSoftware.Windows.Controls.Docking
{
    /// <summary>
    /// Shows each document window's content in a presenter of the window's own (see Themes/Generic.xaml), only
    /// the selected one visible, so a document keeps its views while another is shown.
    /// </summary>
    public class TabbedMdiContainer : DockingWindowContainer
    {
        private Panel documents;

        static TabbedMdiContainer()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(TabbedMdiContainer), new FrameworkPropertyMetadata(typeof(TabbedMdiContainer)));
        }

        internal TabbedMdiContainer(DockHost dockHost) : base(dockHost)
        {
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            documents = GetTemplateChild("PART_Documents") as Panel;
            ShowDocuments();
        }

        internal override bool CanHold(DockingWindow window)
        {
            return window is DocumentWindow;
        }

        protected override void OnItemsChanged(NotifyCollectionChangedEventArgs e)
        {
            base.OnItemsChanged(e);
            ShowDocuments();
        }

        /// <summary>
        /// Takes out the presenters of windows that left and puts in those of windows that came.
        /// </summary>
        private void ShowDocuments()
        {
            if (documents == null)
            {
                return;
            }

            var presenters = Windows.OfType<DocumentWindow>().Select(window => window.ContentHost).ToList();
            foreach (var presenter in documents.Children.OfType<ContentPresenter>().Except(presenters).ToList())
            {
                documents.Children.Remove(presenter);
            }
            foreach (var presenter in presenters.Where(presenter => !documents.Children.Contains(presenter)))
            {
                documents.Children.Add(presenter);
            }
        }
    }
}
