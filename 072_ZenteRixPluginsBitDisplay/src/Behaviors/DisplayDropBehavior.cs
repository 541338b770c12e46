/*
 * Accepts parameter sets dragged from other displays and passes them to the element's data
 * context. During drag-over the effect starts as None and becomes All only for DraggedParameters
 * whose source identifier differs from this behavior's InstanceIdentifier. On drop, the payload
 * goes to the data context as IDroppable. Both handlers mark the event handled.
 */
using System;
using System.Windows;
using ZenteRix.Api.Presentation;
using ZenteRix.Platform.Presentation.Wpf;
using ZenteRix.Platform.Presentation.Wpf.Behaviors;
using System.Diagnostics.CodeAnalysis;

namespace ZenteRix.Plugins.BitDisplay.Behaviors
{
    [ExcludeFromCodeCoverage]
    public sealed class DisplayDropBehavior : FrameworkElementDropBehavior
    {
        public static readonly DependencyProperty InstanceIdentifierProperty = DependencyProperty.Register("InstanceIdentifier",
            typeof(Guid), typeof(DisplayDropBehavior), new UIPropertyMetadata(Guid.Empty));

        public Guid InstanceIdentifier
        {
            get
            {
                return (Guid)GetValue(InstanceIdentifierProperty);
            }

            set
            {
                SetValue(InstanceIdentifierProperty, value);
            }
        }

        protected override void OnAssociatedObjectDragOver(object sender, DragEventArgs e)
        {
            // Starting at None refuses other data formats and drags that began on this same
            // display.
            e.Effects = DragDropEffects.None;

            if (e.Data.GetDataPresent(typeof(DraggedParameters)))
            {
                var data = (DraggedParameters)e.Data.GetData(typeof(DraggedParameters));

                if (data.SourceDisplayIdentifier != InstanceIdentifier)
                {
                    e.Effects = DragDropEffects.All;
                }
            }

            e.Handled = true;
        }
        protected override void OnAssociatedObjectDrop(object sender, DragEventArgs e)
        {
            // The data context must implement IDroppable, otherwise the cast throws.
            if (e.Data.GetDataPresent(typeof(DraggedParameters)))
            {
                var data = (DraggedParameters)e.Data.GetData(typeof(DraggedParameters));
                ((IDroppable)AssociatedObject.DataContext).Drop(data, null, false);
            }

            e.Handled = true;
        }
    }
}
