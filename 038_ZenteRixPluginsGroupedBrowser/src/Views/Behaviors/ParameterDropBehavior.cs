/*
 * Drop target behavior that accepts DraggedParameters data and passes it to the element's
 * DataContext as an IDroppable. Drag-over offers copy, move and scroll only when that data type is
 * present. SourceIdentifier filters drops: Guid.Empty accepts any source, any other value accepts
 * only matching SourceDisplayIdentifier values.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using ZenteRix.Api.Presentation;
using ZenteRix.Platform.Presentation.Wpf.Behaviors;
using ZenteRix.Plugins.GroupedBrowser.Models;

namespace ZenteRix.Plugins.GroupedBrowser.Views.Behaviors
{
    [ExcludeFromCodeCoverage]
    public sealed class ParameterDropBehavior : FrameworkElementDropBehavior
    {
        public static readonly DependencyProperty SourceIdentifierProperty = DependencyProperty.Register(
            "SourceIdentifier",
            typeof(Guid),
            typeof(ParameterDropBehavior),
            new UIPropertyMetadata(Guid.Empty));

        public Guid SourceIdentifier
        {
            get => (Guid)GetValue(SourceIdentifierProperty);
            set => SetValue(SourceIdentifierProperty, value);
        }

        protected override void OnAssociatedObjectDragOver(object sender, DragEventArgs e)
        {
            e.Effects = e.Data.GetDataPresent(typeof(DraggedParameters))
                            ? DragDropEffects.Scroll | DragDropEffects.Move | DragDropEffects.Copy
                            : DragDropEffects.None;

            e.Handled = true;
        }

        protected override void OnAssociatedObjectDrop(object sender, DragEventArgs e)
        {
            if (e.Data.GetDataPresent(typeof(DraggedParameters)))
            {
                var draggedParameters = (DraggedParameters)e.Data.GetData(typeof(DraggedParameters));
                // Drop is called with null and false as its other two arguments; the cast fails
                // with an exception if the DataContext is not an IDroppable.
                if (SourceIdentifier == Guid.Empty || SourceIdentifier == draggedParameters?.SourceDisplayIdentifier)
                {
                    ((IDroppable)AssociatedObject.DataContext).Drop(draggedParameters, null, false);
                }
            }

            // Handled is set even when nothing was dropped, so handlers further along the route do
            // not act on this drop.
            e.Handled = true;
        }
    }
}
