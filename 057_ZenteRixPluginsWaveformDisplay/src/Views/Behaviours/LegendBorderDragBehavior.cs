/*
 * Clears the legend's drop highlights when a drag leaves a child element but the pointer is still
 * more than 5 pixels inside every edge of the legend's Border. Such a leave comes from moving
 * between elements inside the legend, not from leaving the legend.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using ZenteRix.Platform.Presentation.Wpf.Behaviors;
using ZenteRix.Plugins.WaveformDisplay.ViewModels;

namespace ZenteRix.Plugins.WaveformDisplay.Views.Behaviours
{
    [ExcludeFromCodeCoverage]
    internal sealed class LegendBorderDragBehavior : FrameworkElementDragBehavior
    {
        protected override void OnAttached()
        {
            base.OnAttached();
            AssociatedObject.PreviewDragLeave += HandleAssociatedObjectPreviewDragLeave;
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();
            AssociatedObject.PreviewDragLeave -= HandleAssociatedObjectPreviewDragLeave;
        }
        
        private void HandleAssociatedObjectPreviewDragLeave(object sender, DragEventArgs e)
        {
            // The sender is cast directly, so this behaviour must be attached to a Border.
            var associatedBorder = (Border)sender;
            var p = e.GetPosition(associatedBorder);

            var originalSourceIsAssociatedBorder = e.OriginalSource is Border;
            // With ActualWidth 200, p.X 196 is inside the margin because 196 < 195 fails; so 196
            // counts as past the right edge and nothing is cleared.
            var notPastRightBottomEdge = p.X < associatedBorder.ActualWidth - 5 && p.Y < associatedBorder.ActualHeight - 5;
            var notPastTopLeftEdge = p.X - 5 > 0 && p.Y - 5 > 0;

            // A leave raised by the Border itself is ignored.
            if (!originalSourceIsAssociatedBorder && notPastRightBottomEdge && notPastTopLeftEdge)
            {
                ((LegendViewModel)associatedBorder.DataContext).RemoveHighlights();
            }
        }
    }
}
