using System.Collections.Generic;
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

        /// <summary>
        /// Every descendant of the element of the type, depth first through the visual tree (and the logical
        /// tree where an element has no visual children, e.g. content not yet templated).
        /// </summary>
        public static IEnumerable<T> FindChildren<T>(this DependencyObject parent) where T : DependencyObject
        {
            if (parent == null)
            {
                yield break;
            }

            foreach (var child in GetChildren(parent))
            {
                if (child is T match)
                {
                    yield return match;
                }

                foreach (var descendant in FindChildren<T>(child))
                {
                    yield return descendant;
                }
            }
        }

        private static IEnumerable<DependencyObject> GetChildren(DependencyObject parent)
        {
            var count = parent is Visual || parent is System.Windows.Media.Media3D.Visual3D ? VisualTreeHelper.GetChildrenCount(parent) : 0;
            if (count > 0)
            {
                for (var i = 0; i < count; i++)
                {
                    yield return VisualTreeHelper.GetChild(parent, i);
                }

                yield break;
            }

            foreach (var logical in LogicalTreeHelper.GetChildren(parent))
            {
                if (logical is DependencyObject dependencyObject)
                {
                    yield return dependencyObject;
                }
            }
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
