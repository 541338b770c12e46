/*
 * Lets the user tick session-detail properties to show in a session tooltip, up to a set maximum.
 * SetSessionsDetailsDefaults stores the maximum and passes the defaults to the view model. The
 * Loaded handler then binds the list once and fills selectedProperties from the items that are
 * already ticked. IsSelected_Click keeps that list in step with the checkboxes and applies the
 * limit. GetSessionDetails returns the names in selectedProperties, so SetSessionsDetailsDefaults
 * must be called before the control first loads.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using ZenteRix.Api.Extensions;
using ZenteRix.Plugins.F1Timeline.Properties;
using ZenteRix.Plugins.F1Timeline.ViewModel;

namespace ZenteRix.Plugins.F1Timeline.View
{
    public partial class SessionDetailsCntrl : UserControl
    {
        public const string ContexMenueToolTip = "Select session details to be shown in Session Identifier Tooltip";
        internal SessionDetailsViewModel viewModel;
        private bool isLoaded;
        /// <summary>
        /// Holds the ticked items that were accepted. It stays empty until Loaded runs, so
        /// GetSessionDetails returns an empty list before then.
        /// </summary>
        private List<TupleEx> selectedProperties;
        /// <summary>
        /// Stays 0 until SetSessionsDetailsDefaults runs; at 0, every new tick is undone in
        /// IsSelected_Click.
        /// </summary>
        private int maxSelectedProperties;

        public SessionDetailsCntrl()
        {
            InitializeComponent();
            this.viewModel = new SessionDetailsViewModel();
            this.isLoaded = false;
            this.selectedProperties = new List<TupleEx>();
        }

        [ExcludeFromCodeCoverage]
        public void SetSessionsDetailsDefaults(string sessionsDetailsDefaults, List<string> sessionsPropertyNames, int maxSelectedProperties)
        {
            this.maxSelectedProperties = maxSelectedProperties;
            this.viewModel.SetSessionsDetailsDefaults(sessionsDetailsDefaults, sessionsPropertyNames, maxSelectedProperties);
        }

        [ExcludeFromCodeCoverage]
        public List<string> GetSessionDetails()
        {
            // Names are sorted alphabetically, not in the order they were ticked; the Contains
            // check in IsSelected_Click keeps the same item from being added twice.
            return this.selectedProperties.Select(x => x.Name).OrderBy(x => x).ToList();
        }

        [ExcludeFromCodeCoverage]
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // WPF raises Loaded each time the control joins a visual tree, so this guard makes
            // binding and seeding happen only once.
            if (this.isLoaded)
            {
                return;
            }
            this.isLoaded = true;

            this.DataContext = this.viewModel;
            this.sessionDetailKeysListBox.ItemsSource = this.viewModel.SessionDetails;

            // When the list is null, nothing is seeded and the tooltip keeps its XAML content.
            if (this.viewModel.SessionDetails == null)
            {
                return;
            }

            var selectedIndex = this.viewModel.SessionDetails.FindIndex(x => x.IsSelected == true);
            // With nothing ticked, the first item is highlighted; an empty non-null list leaves
            // no item selected.
            selectedIndex = selectedIndex > -1 ? selectedIndex : 0;
            // This guard stops the code from indexing into Items when the list is empty.
            if (this.viewModel.SessionDetails.Count > 0)
            {
                this.sessionDetailKeysListBox.SelectedItem = this.sessionDetailKeysListBox.Items[selectedIndex];
                this.sessionDetailKeysListBox.SelectedIndex = selectedIndex;
            }

            // Seeds the list with every item that is already ticked, without comparing the count
            // against maxSelectedProperties.
            this.selectedProperties = this.viewModel.SessionDetails.Where(x => x.IsSelected == true).Select(x => x).ToList();

            this.sessionDetailListBoxToolTip.Content = ContexMenueToolTip;
        }

        [ExcludeFromCodeCoverage]
        private void IsSelected_Click(object sender, RoutedEventArgs e)
        {
            // Assumes the click came from a CheckBox in the item template; any other source would
            // make this cast throw.
            var cb = (CheckBox)e.OriginalSource;

            var currentNumberOfCheckedProperties = 0;

            // Checks every item on each click, not only the one that was clicked, so the list
            // always matches the checkbox states.
            foreach (var property in this.viewModel.SessionDetails)
            {
                if (property.IsSelected == true)
                {
                    currentNumberOfCheckedProperties++;
                    if (!this.selectedProperties.Contains(property))
                    {
                        // Example with a maximum of 3 and three items accepted: ticking a fourth
                        // gives Count 3, which is not less than 3, so the clicked box is unticked
                        // instead of added.
                        if (this.selectedProperties.Count < this.maxSelectedProperties)
                        {
                            this.selectedProperties.Add(property);
                        }
                        else
                        {
                            cb.IsChecked = false;
                        }
                    }
                }
                else
                {
                    if (this.selectedProperties.Contains(property))
                    {
                        this.selectedProperties.Remove(property);
                    }
                }
            }

            // The count includes the tick just refused, 4 against 3 in that example, so this is
            // the branch that shows the warning.
            if (currentNumberOfCheckedProperties > this.maxSelectedProperties)
            {
                this.sessionDetailListBoxToolTip.Content = string.Format(ZenteRix.Plugins.F1Timeline.Properties.Resources.SessionDetailsSelectedParametersWarning, this.viewModel.MaxSelectedProperties);
                this.sessionDetailListBoxToolTip.IsOpen = true;
            }
            else
            {
                // Only the text is restored; an open tooltip stays open until the selection or
                // visibility handlers close it.
                this.sessionDetailListBoxToolTip.Content = ContexMenueToolTip;
            }
        }

        [ExcludeFromCodeCoverage]
        private void sessionDetailKeysListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Moving to another row closes a warning that is still open.
            this.sessionDetailListBoxToolTip.IsOpen = false;
        }

        [ExcludeFromCodeCoverage]
        private void UserControl_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            var isVisible = (bool)e.NewValue;
            // Closes the tooltip when the control is hidden, so it does not stay open over other
            // content.
            if (!isVisible)
            {
                this.sessionDetailListBoxToolTip.IsOpen = false;
            }
        }
    }
}
