/*
 * Makes a graphics element a drop target whose Interaction decides what it accepts. While a drag
 * hovers, the behavior looks for the first data format in DroppableDataTypes that the dragged data
 * carries, and lets CanDrop choose the allowed effect. On drop, the same search hands that data
 * and the drop point to OnDrop. Detaching turns dropping off again.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using ZenteRix.Api.Model;
using Microsoft.Xaml.Behaviors;

namespace ZenteRix.Graphics.Wpf
{
    [ExcludeFromCodeCoverage]
    internal sealed class DropBehavior : Behavior<FrameworkElement>
    {
        protected override void OnAttached()
        {
            base.OnAttached();

            this.AssociatedObject.AllowDrop = true;
            this.AssociatedObject.DragOver += this.HandleAssociatedObjectDragOver;
            this.AssociatedObject.Drop += this.HandleAssociatedObjectDrop;
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();

            this.AssociatedObject.AllowDrop = false;
            this.AssociatedObject.DragOver -= this.HandleAssociatedObjectDragOver;
            this.AssociatedObject.Drop -= this.HandleAssociatedObjectDrop;
        }

        private void HandleAssociatedObjectDragOver(object sender, DragEventArgs e)
        {
            // Starting from None means data without a matching format, or an element without an
            // Interaction, shows a refused drop.
            e.Effects = DragDropEffects.None;

            var graphics = sender as GraphicsImageContent;

            if (graphics?.Interaction?.DroppableDataTypes != null)
            {
                foreach (var type in graphics.Interaction.DroppableDataTypes)
                {
                    // The list order decides: when the data carries several listed formats, only
                    // the first is used.
                    if (e.Data.GetDataPresent(type))
                    {
                        var data = e.Data.GetData(type);
                        var point = e.GetPosition(graphics);
                        e.Effects = graphics.Interaction.CanDrop(point, type, data);
                        break;
                    }
                }
            }

            // Marked handled whether or not a format matched, so the event goes no further along
            // its route.
            e.Handled = true;
        }

        private void HandleAssociatedObjectDrop(object sender, DragEventArgs e)
        {
            var graphics = sender as GraphicsImageContent;
            if (graphics?.Interaction?.DroppableDataTypes != null)
            {
                foreach (var type in graphics.Interaction.DroppableDataTypes)
                {
                    // The same first-match search as during hover, so OnDrop sees the format that
                    // CanDrop judged.
                    if (e.Data.GetDataPresent(type))
                    {
                        var data = e.Data.GetData(type);
                        var point = e.GetPosition(graphics);
                        graphics.Interaction.OnDrop(point, type, data);
                        break;
                    }
                }
            }

            e.Handled = true;
        }
    }
}
