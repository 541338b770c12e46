/*
 * Lets a histogram display accept parameters dragged in as DraggedParameters data. During
 * drag-over it sets the allowed effect by comparing the payload's source identifier with
 * InstanceIdentifier and by checking the view model's controller count. On drop it passes the
 * payload to the data context through IDroppable. Both handlers mark the event handled.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using ZenteRix.Api.Presentation;
using ZenteRix.Platform.Presentation.Wpf;
using ZenteRix.Platform.Presentation.Wpf.Behaviors;
using ZenteRix.Plugins.HistogramDisplay.Views;
using ZenteRix.Plugins.HistogramDisplay.ViewModels;

namespace ZenteRix.Plugins.HistogramDisplay.Behaviors
{
    [ExcludeFromCodeCoverage]
    public sealed class DisplayDropBehavior : FrameworkElementDropBehavior
    {
        /// <summary>
        /// Identifies this display; it defaults to Guid.Empty, so until it is set, a payload whose
        /// source is also Guid.Empty is refused.
        /// </summary>
        public static readonly DependencyProperty InstanceIdentifierProperty = DependencyProperty.Register("InstanceIdentifier",
                                                                                                           typeof(Guid),
                                                                                                           typeof(DisplayDropBehavior),
                                                                                                           new UIPropertyMetadata(Guid.Empty));

        public Guid InstanceIdentifier
        {
            get { return (Guid)GetValue(InstanceIdentifierProperty); }
            set { SetValue(InstanceIdentifierProperty, value); }
        }

        protected override void  OnAssociatedObjectDragOver(object sender, DragEventArgs e)
        {
 	         // Starting from None means any payload that fails the checks below shows the no-drop
 	         // effect.
 	         e.Effects = DragDropEffects.None;
             if (e.Data.GetDataPresent(typeof(DraggedParameters)))
             {
                 // Accepts only a payload from a different display, and only while the histogram
                 // view model holds no parameter set controllers.
                 if ((((DraggedParameters)e.Data.GetData(typeof(DraggedParameters))).SourceDisplayIdentifier != InstanceIdentifier) && (((sender as HistogramDisplayView).DataContext as HistogramDisplayViewModel).ParameterSetProvider.ParameterSetControllers.Count == 0))
                 {
                     e.Effects = DragDropEffects.Copy | DragDropEffects.Move | DragDropEffects.Scroll;                    
                 }
             }
             e.Handled = true;

        }

        /// <summary>
        /// Does not repeat the drag-over checks: any DraggedParameters payload goes to the data
        /// context's Drop, with null and false as the other arguments.
        /// </summary>
        protected override void OnAssociatedObjectDrop(object sender, DragEventArgs e)
        {
            if (e.Data.GetDataPresent(typeof(DraggedParameters)))
            {
                DraggedParameters draggedData = ((DraggedParameters)e.Data.GetData(typeof(DraggedParameters)));
                ((IDroppable)AssociatedObject.DataContext).Drop(draggedData, null, false);
            }
            e.Handled = true;
 
        }
    }
}
