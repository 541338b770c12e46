/*
 * Handles drops of dragged parameter sets onto a display's grid. If the drop came through a
 * DockSite holding exactly one LegendView, a target row index is read from the pointer position
 * and the drop is treated as landing in that legend. A legend drop from the same display reorders
 * the selected parameters; one from another display is dropped at that index and the legend
 * highlights are cleared. Any other drop goes to the display with no target, and the highlights on
 * the display's legend are cleared.
 */
using System.Linq;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;

using ActiproSoftware.Windows.Controls.Docking;

using ZenteRix.Api.Presentation;
using ZenteRix.Api.Presentation.ViewModels;
using ZenteRix.Platform.Presentation.Wpf;
using ZenteRix.Platform.Presentation.Wpf.Behaviors;
using ZenteRix.Plugins.WaveformDisplay.Extensions;
using ZenteRix.Plugins.WaveformDisplay.ViewModels;

namespace ZenteRix.Plugins.WaveformDisplay.Views.Behaviours
{
    [ExcludeFromCodeCoverage]
    internal sealed class DisplayDropBehavior : FrameworkElementDropBehavior
    {
        /// <summary>
        /// Handles the drop event for waveforms
        /// </summary>
        /// <param name="e"></param>
        /// <param name="sender"></param>
        protected override void OnAssociatedObjectDrop(object sender, DragEventArgs e)
        {
            // The base drop handling runs before the Grid check, so it still happens for senders
            // that are not a Grid.
            base.OnAssociatedObjectDrop(sender, e);

            var grid = sender as Grid;
            // Returning here leaves e.Handled untouched, so the event keeps routing.
            if (grid == null) 
                return;

            var dockSite = e.Source as DockSite;
            // If e.Source is not a DockSite, legendViews stays null and the drop falls through to
            // the branch with no target.
            var legendViews = dockSite?.FindChildren<LegendView>().ToArray();
            LegendView currentLegendView = null;
            int dropIndex = -1;
            bool isLegendViewDrop = false;
            // A legend drop needs exactly one LegendView; finding none or several leaves dropIndex
            // at -1 and isLegendViewDrop false.
            if (legendViews != null && legendViews.Count() == 1)
            {
                currentLegendView = legendViews[0];
                if (currentLegendView != null)
                {
                    dropIndex = grid.GetTargetGridItemIndex(e.GetPosition(grid));
                    isLegendViewDrop = true;
                }
            }

            
            if (e.Data.GetDataPresent(typeof(DraggedParameters)))
            {
                var draggedParameters = (DraggedParameters)(e.Data.GetData(typeof(DraggedParameters)));

                if (isLegendViewDrop)
                {
                    var viewModel = currentLegendView.DataContext as LegendViewModel;

                    // Matching identifiers mean the parameters came from this same display, so
                    // they are moved to dropIndex instead of added again.
                    if (viewModel.ParentInstanceIdentifier == draggedParameters.SourceDisplayIdentifier)
                    {
                        (AssociatedObject.DataContext as IDisplayViewModel).ParameterSetProvider.MoveSelectedParameters(dropIndex);
                    }
                    else
                    {
                        var droppable = (IDroppable)AssociatedObject.DataContext;
                        // A drop from another display is inserted at the computed row index.
                        var target = new DropTarget(dropIndex);
                        droppable.Drop(draggedParameters, target, false);
                        viewModel.RemoveHighlights();
                    }
                }
                else
                {
                    var droppable = (IDroppable)AssociatedObject.DataContext;
                    // A null target leaves placement to the display view model.
                    droppable.Drop(draggedParameters, null, false);
                    ((WaveformDisplayViewModel)AssociatedObject.DataContext).Legend.RemoveHighlights();
                }
            }

            // Reached for every Grid sender, even when no DraggedParameters were present.
            e.Handled = true;
        }
    }
}
