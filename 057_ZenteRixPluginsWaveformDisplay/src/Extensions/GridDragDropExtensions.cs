/*
 * Maps a point inside a grid to a drag and drop target index. GetTargetGridItemIndex hit tests the
 * point and walks up the visual tree to the nearest TextBlock. If the hit lands on a Border or
 * Grid instead, it probes 3 units below, above, left and right, in that order, and stops at the
 * first TextBlock found. That TextBlock's data context yields a ParameterSetViewModel, either
 * directly or, for a ParameterViewModel, through the legend of the grid's
 * WaveformDisplayViewModel. Its DropTargetIndex is returned, and -1 means no target.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using ZenteRix.Plugins.WaveformDisplay.ViewModels;

namespace ZenteRix.Plugins.WaveformDisplay.Extensions
{
    internal static class GridDragDropExtensions
    {
        public static int GetTargetGridItemIndex(this Grid grid, Point point)
        {
            var target = grid.GetObjectFromPoint(point);
            var textblock = target as TextBlock;

            // A null hit, with nothing under the point, is neither a Border nor a Grid, so it
            // returns -1 without probing.
            if (textblock == null && !grid.TryGetBorderingTextBlock(target, point, ref textblock))
            {
                return -1;
            }

            var parameter = grid.GetTextBlockParameterSetViewModeleterSetViewModel(textblock);
            return parameter?.DropTargetIndex ?? -1;
        }

        private static object GetObjectFromPoint(this Grid grid, Point point)
        {
            var target = grid.InputHitTest(point) as UIElement;

            if (target == null)
            {
                return null;
            }

            if (target is TextBlock)
            {
                return target;
            }

            // If no TextBlock lies between the hit element and the grid, the grid itself is
            // returned, which TryGetBorderingTextBlock treats as a hit worth probing around.
            while (target != grid)
            {
                target = VisualTreeHelper.GetParent(target) as UIElement;

                if (target is TextBlock)
                {
                    return target;
                }
            }

            return target;
        }

        private static ParameterSetViewModel GetTextBlockParameterSetViewModeleterSetViewModel(this Grid grid, TextBlock textBlock)
        {
            var dataContext = textBlock.DataContext;

            if (dataContext is ParameterSetViewModel viewModel)
            {
                return viewModel;
            }

            // A parameter row resolves to its owning set through the model's
            // ParentInstanceIdentifier. This needs the grid's own DataContext to be a
            // WaveformDisplayViewModel, otherwise the result is null.
            if (dataContext is ParameterViewModel)
            {
                var waveformDisplayViewModel = grid.DataContext as WaveformDisplayViewModel;
                if (waveformDisplayViewModel != null)
                {
                    var parameterViewModel = (ParameterViewModel) dataContext;
                    var parentInstanceIdentifier = parameterViewModel.Model.ParentInstanceIdentifier;
                    return waveformDisplayViewModel.Legend.GetParameterSetViewModel(parentInstanceIdentifier);
                }
            }

            return null;
        }

        private static bool TryGetBorderingTextBlock(this Grid grid, object targetElement, Point point, ref TextBlock textblock)
        {
            return (targetElement is Border || targetElement is Grid) &&
                   (grid.TryGetTextBlockAtPoint(new Point(point.X, point.Y + 3), ref textblock) ||
                    grid.TryGetTextBlockAtPoint(new Point(point.X, point.Y - 3), ref textblock) ||
                    grid.TryGetTextBlockAtPoint(new Point(point.X - 3, point.Y), ref textblock) ||
                    grid.TryGetTextBlockAtPoint(new Point(point.X + 3, point.Y), ref textblock));
        }

        private static bool TryGetTextBlockAtPoint(this Grid grid, Point point, ref TextBlock textblock)
        {
            if (grid.GetObjectFromPoint(point) is TextBlock block)
            {
                textblock = block;
                return true;
            }

            return false;
        }
    }
}
