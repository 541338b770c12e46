using System.Windows;
using System.Windows.Controls;

namespace ZenteRix.Platform.Presentation.Wpf.Extensions
{
    /// <summary>
    /// Where a position on a list box falls among its items (for drops).
    /// </summary>
    public static class ListBoxExtensions
    {
        /// <summary>
        /// The list box's own item under the position (relative to the list box), also over a list nested in it; null when
        /// the position is on no item.
        /// </summary>
        public static ListBoxItem ListBoxItemAtPoint(this ListBox listBox, Point point)
        {
            var hit = listBox.InputHitTest(point) as DependencyObject;
            return hit == null ? null : ItemsControl.ContainerFromElement(listBox, hit) as ListBoxItem;
        }

        /// <summary>
        /// The index a drop at the position inserts at: the index of the item under it, one more in the item's lower half,
        /// and the end of the list when the position is on no item.
        /// </summary>
        public static int GetTargetListBoxItemIndex(this ListBox listBox, Point point)
        {
            var item = listBox.ListBoxItemAtPoint(point);
            if (item == null)
            {
                return listBox.Items.Count;
            }

            var index = listBox.ItemContainerGenerator.IndexFromContainer(item);
            var pointInItem = listBox.TranslatePoint(point, item);
            return pointInItem.Y > item.ActualHeight / 2 ? index + 1 : index;
        }
    }
}
