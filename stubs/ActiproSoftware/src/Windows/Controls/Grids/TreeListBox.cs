// Stand-in for ActiproSoftware.Windows.Controls.Grids.TreeListBox (Actipro WPF grids): a list box of tree items (a renderer: the tree is shown flat here) whose selected items are dragged through its item adapter.
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace ActiproSoftware.Windows.Controls.Grids
{
    public class TreeListBox : ListBox
    {
        private Point? dragStart;
        private ListBoxItem pressedSelectedItem;

        /// <summary>
        /// How the items are dragged out of the list; with none they are not dragged.
        /// </summary>
        public TreeListBoxItemAdapter ItemAdapter { get; set; }

        /// <summary>
        /// A press on an item may start a drag; a plain press on one of several selected items keeps them selected until
        /// the button is released without a drag, so that they can be dragged together.
        /// </summary>
        protected override void OnPreviewMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnPreviewMouseLeftButtonDown(e);
            var container = ContainerFromElement(this, (DependencyObject)e.OriginalSource) as ListBoxItem;
            dragStart = container != null ? e.GetPosition(this) : null;
            pressedSelectedItem = null;
            if (ItemAdapter != null && container != null && container.IsSelected && SelectedItems.Count > 1 && Keyboard.Modifiers == ModifierKeys.None)
            {
                pressedSelectedItem = container;
                e.Handled = true;
            }
        }

        protected override void OnPreviewMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            base.OnPreviewMouseLeftButtonUp(e);
            if (pressedSelectedItem != null)
            {
                UnselectAll();
                pressedSelectedItem.IsSelected = true;
            }

            dragStart = null;
            pressedSelectedItem = null;
        }

        /// <summary>
        /// Moving past the drag distance with the button down hands the selected items to the item adapter, and drags the
        /// data object it filled (an adapter may run the drag itself and leave it empty).
        /// </summary>
        protected override void OnPreviewMouseMove(MouseEventArgs e)
        {
            base.OnPreviewMouseMove(e);
            if (ItemAdapter == null || dragStart == null || e.LeftButton != MouseButtonState.Pressed)
            {
                return;
            }

            var moved = e.GetPosition(this) - dragStart.Value;
            if (Math.Abs(moved.X) < SystemParameters.MinimumHorizontalDragDistance && Math.Abs(moved.Y) < SystemParameters.MinimumVerticalDragDistance)
            {
                return;
            }

            dragStart = null;
            pressedSelectedItem = null;
            var dataObject = new DataObject();
            var effects = ItemAdapter.InitializeDataObject(this, dataObject, SelectedItems.Cast<object>().ToList());
            if (effects != DragDropEffects.None && dataObject.GetFormats().Length > 0)
            {
                DragDrop.DoDragDrop(this, dataObject, effects);
            }
        }
    }
}
