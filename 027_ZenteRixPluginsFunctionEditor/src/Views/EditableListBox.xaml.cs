using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Timers;

namespace ZenteRix.Plugins.FunctionEditor.Views
{
    [System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
    public partial class EditableListBox : ListBox
    {
        /// <summary>
        /// The timer runs on a thread-pool thread, not the UI thread.
        /// </summary>
        public EditableListBox()
        {
            InitializeComponent();

            //set up a 800 millisecond timer to distinguish between click and double-click
            clickWaitTimer = new System.Timers.Timer(800);
            clickWaitTimer.Elapsed += OnTimerIntervalElapsed;
            clickWaitTimer.Enabled = true;
        }

        private readonly System.Timers.Timer clickWaitTimer;
        private int clickCount;
        private bool timerRunning;

        /// <summary>
        /// Depth-first search of the visual tree that returns the first descendant of type T, or
        /// null when none is found.
        /// </summary>
        private T FindVisualChild<T>(DependencyObject obj) where T : DependencyObject
        {
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(obj); i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(obj, i);

                if (child != null && child is T)
                {
                    return (T)child;
                }
                else
                {
                    T childOfChild = FindVisualChild<T>(child);
                    if (childOfChild != null)
                        return childOfChild;
                }
            }

            return null;
        }

        /// <summary>
        /// F2 starts editing the selected item, the same as a double-click.
        /// </summary>
        private void HandleKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.F2)
            {
                SetCurrentItemInEditMode();
            }
        }

        /// <summary>
        /// A click first starts the timer; a later click that makes the count even while the timer
        /// is running counts as a double-click.
        /// </summary>
        private void HandlePreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            clickCount += 1;
            if (timerRunning && clickCount % 2 == 0)
            {
                //The second click must have been within the specified millisecond time limit and the click count is even indicating a double click.  Go ahead and set the item in edit mode.
                SetCurrentItemInEditMode();
            }
            else
            {
                clickWaitTimer.Start();
                timerRunning = true;
            }
        }

        /// <summary>
        /// Resets the click state once the wait has passed, so a later single click starts a new
        /// count.
        /// </summary>
        private void OnTimerIntervalElapsed(object sender, ElapsedEventArgs e)
        {
            //This event fires when timer.Interval milliseconds have passed since the user clicked.
            clickWaitTimer.Stop();
            timerRunning = false;
            clickCount = 0;
        }

        /// <summary>
        /// Does nothing when there is no container for the selected item, for example when it is
        /// not generated, or when the item has no EditableTextBlock.
        /// </summary>
        private void SetCurrentItemInEditMode()
        {
            var selectedListBoxItem = (ListBoxItem)ItemContainerGenerator.ContainerFromItem(SelectedItem);

            if (selectedListBoxItem != null)
            {
                var editableTextBlock = FindVisualChild<EditableTextBlock>(selectedListBoxItem);

                if (editableTextBlock != null)
                {
                    editableTextBlock.IsInEditMode = true;
                }
            }
        }
    }
}
