using System.Windows;
using System.Windows.Media;

namespace ZenteRix.Platform.Presentation.Wpf.Behaviors
{
    /// <summary>
    /// Walks up from an element to the nearest ancestor of a type: through the visual tree, and through the
    /// logical tree where an element has no visual parent (content of a content element, a popup's child).
    /// </summary>
    public static class TreeHelperExtensions
    {
        public static T FindParent<T>(this DependencyObject child) where T : DependencyObject
        {
            var parent = GetParent(child);
            while (parent != null && parent is not T)
            {
                parent = GetParent(parent);
            }

            return parent as T;
        }

        private static DependencyObject GetParent(DependencyObject element)
        {
            if (element == null)
            {
                return null;
            }

            var parent = element is Visual || element is System.Windows.Media.Media3D.Visual3D ? VisualTreeHelper.GetParent(element) : null;
            return parent ?? LogicalTreeHelper.GetParent(element);
        }
    }
}
