/*
 * Accepts DraggedParameters dropped onto a display and forwards them to the DataContext's
 * IDroppable.Drop. Drags whose SourceDisplayIdentifier equals the bound InstanceIdentifier are
 * refused, so a display does not take its own parameters back.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using ZenteRix.Platform.Presentation.Wpf;
using ZenteRix.Platform.Presentation.Wpf.Behaviors;
using ZenteRix.Api.Presentation;

namespace ZenteRix.Plugins.BarDisplay.Behaviors
{
    [ExcludeFromCodeCoverage]
    public sealed class DisplayDropBehavior : FrameworkElementDropBehavior
    {
        /// <summary>
        /// A dependency property, so XAML can bind the display's identifier; it is Guid.Empty until
        /// set.
        /// </summary>
        public static readonly DependencyProperty InstanceIdentifierProperty =
            DependencyProperty.Register("InstanceIdentifier", typeof(Guid), typeof(DisplayDropBehavior), new UIPropertyMetadata(Guid.Empty));

        public Guid InstanceIdentifier
        {
            get { return (Guid)GetValue(InstanceIdentifierProperty); }
            set { SetValue(InstanceIdentifierProperty, value); }
        }

        protected override void OnAssociatedObjectDragOver(object sender, DragEventArgs e)
        {
            e.Effects = DragDropEffects.None;

            // Accepted only if the source differs: a drag started on the display with this
            // identifier gets None, while one from any other display gets All.
            if (e.Data.GetDataPresent(typeof(DraggedParameters)) &&
                ((DraggedParameters)e.Data.GetData(typeof(DraggedParameters))).SourceDisplayIdentifier != this.InstanceIdentifier)
            {
                e.Effects = DragDropEffects.All;
            }

            e.Handled = true;
        }

        protected override void OnAssociatedObjectDrop(object sender, DragEventArgs e)
        {
            if (e.Data.GetDataPresent(typeof(DraggedParameters)))
            {
                // The DataContext is cast to IDroppable, and the payload is passed with null and
                // false as the other two arguments.
                var parametersToDrop = (DraggedParameters)e.Data.GetData(typeof(DraggedParameters));
                ((IDroppable)this.AssociatedObject.DataContext).Drop(parametersToDrop, null, false);
            }

            // Handled whether or not a payload was present, so the drop does not bubble to outer
            // elements.
            e.Handled = true;
        }
    }
}
