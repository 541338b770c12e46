/*
 * Arranges children in one row or one column of equal cells through the attached GridOrientation
 * value, which rewrites a UniformGrid's Rows and Columns. When this grid's DataContext becomes an
 * IVideoDisplayViewModel, the view model's StackOrientation is applied the same way.
 */
using System.Windows;
using System.Windows.Controls.Primitives;

using ZenteRix.Plugins.VideoDisplay.Interfaces;

namespace ZenteRix.Plugins.VideoDisplay.UI
{
    using Helpers;

    internal class StackedUniformGrid : UniformGrid
    {
        #region Dependency Properties

        /// <summary>
        /// Registered as attached, so it can be set on any UniformGrid; the callback fires only
        /// when the value changes.
        /// </summary>
        public static readonly DependencyProperty GridOrientationProperty =
            DependencyProperty.RegisterAttached("GridOrientation", typeof(StackOrientation), typeof(StackedUniformGrid),
                new PropertyMetadata(OnOrientationValueChanged));

        #endregion Dependency Properties

        #region Constructors

        public StackedUniformGrid()
        {
            DataContextChanged += StackedUniformGrid_DataContextChanged;
        }

        #endregion Constructors

        #region Public methods

        public static StackOrientation GetGridOrientation(DependencyObject d)
        {
            return (StackOrientation)d.GetValue(GridOrientationProperty);
        }

        public static void SetGridOrientation(DependencyObject d, StackOrientation value)
        {
            d.SetValue(GridOrientationProperty, value);
        }

        #endregion Public methods

        #region Private methods

        private static void OnOrientationValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var grid = d as UniformGrid;
            // Targets that aren't UniformGrids are ignored.
            if (grid == null || e.NewValue == null)
            {
                return;
            }

            // A zero count lets UniformGrid derive it from the child count: three children give
            // 1×3 when Horizontal and 3×1 otherwise.
            if ((StackOrientation)e.NewValue == StackOrientation.Horizontal)
            {
                grid.Columns = 0;
                grid.Rows = 1;
            }
            else
            {
                grid.Columns = 1;
                grid.Rows = 0;
            }
        }

        #endregion Private methods

        #region Event handling

        private void StackedUniformGrid_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (DataContext is IVideoDisplayViewModel vm)
            {
                // The callback is invoked directly, so the attached value itself stays unchanged
                // and GetGridOrientation keeps returning the old one.
                OnOrientationValueChanged(this,
                    new DependencyPropertyChangedEventArgs(GridOrientationProperty, GetGridOrientation(this), vm.StackOrientation));
            }
        }

        #endregion Event handling
    }
}
