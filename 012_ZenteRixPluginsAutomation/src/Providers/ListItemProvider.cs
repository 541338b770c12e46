/*
 * Exposes one row of a list control to UI Automation as a list-item fragment that supports the
 * SelectionItem pattern. It keeps no row state of its own: every property is read live from the
 * IAutomationListControl and IAutomationListItem it was built with, so each call reflects the
 * control at that moment. ListProvider creates it, passing itself as the fragment root. Sibling
 * navigation goes back through the list control to get neighbouring rows, and selection requests
 * are forwarded to the control's SelectItem, followed by a repaint.
 */
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Automation.Provider;
using ZenteRix.Plugins.Automation.Interfaces;

namespace ZenteRix.Plugins.Automation.Providers
{
    public sealed class ListItemProvider : IRawElementProviderFragment, ISelectionItemProvider
    {
        /// <summary>
        /// The three references are stored as given; fragmentRoot is simply returned by
        /// FragmentRoot, while the other two are queried on every call rather than cached.
        /// </summary>
        public ListItemProvider(IRawElementProviderFragmentRoot fragmentRoot, IAutomationListControl listControl, IAutomationListItem listItemControl)
        {
            this.fragmentRoot = fragmentRoot;
            this.listControl = listControl;
            this.listItemControl = listItemControl;
        }

        [DllImport("user32.dll")]
        static extern bool InvalidateRect(System.IntPtr hWnd, System.IntPtr lpRect, bool bErase);

        #region IRawElementProviderFragment Members
        public Rect BoundingRectangle
        {
            get
            {
                IRawElementProviderFragment listProvider = listControl.ListProvider;
                var index = listItemControl.ItemIndex;
                var retVal = new Rect();

                // get the client bounds
                if (listProvider is not null)
                {
                    Rect clientRectangle = listProvider.BoundingRectangle;
                    // Rows are stacked at a fixed height under the list's top edge: with the list
                    // at top 100, ItemHeight 20 and ItemIndex 3, the row spans 160 to 180, with
                    // the list's left edge and width. Without a list provider an empty Rect is
                    // returned.
                    retVal = new Rect(new Point(clientRectangle.Left, clientRectangle.Top + listControl.ItemHeight * index),
                                      new System.Windows.Size(clientRectangle.Width, listControl.ItemHeight));
                }
                return retVal;
            }
        }

        public bool CanSelectMultiple => listControl.CanSelectMultiple;

        public IRawElementProviderFragment Focus => listControl.Focus;

        public IRawElementProviderFragmentRoot FragmentRoot
        {
            get
            {
                return fragmentRoot;
            }
        }

        public IRawElementProviderSimple HostRawElementProvider
        {
            get
            {
                return null;
            }
        }

        /// <summary>
        /// Compares positions only, so at most one row, the one at SelectedIndex, reports itself
        /// selected.
        /// </summary>
        public bool IsSelected => listItemControl.ItemIndex == listControl.SelectedIndex;

        public bool IsSelectionRequired => true;

        public ProviderOptions ProviderOptions => ProviderOptions.ServerSideProvider;

        public IRawElementProviderSimple SelectionContainer => listControl.ListProvider;

        public IRawElementProviderSimple[] GetEmbeddedFragmentRoots()
        {
            return null;
        }

        public int[] GetRuntimeId()
        {
            // The runtime id is the row's single Id, so two rows with the same Id would share a
            // runtime id.
            return new[] { listItemControl.Id };
        }

        public IRawElementProviderFragment Navigate(NavigateDirection direction)
        {
            IRawElementProviderFragment retVal = null;
            switch (direction)
            {
                case NavigateDirection.Parent:
                    retVal = listControl?.ListProvider;
                    break;
                case NavigateDirection.NextSibling:
                    int index1 = listItemControl.ItemIndex;
                    // Stops at the last index, Count - 1: with Count 5, index 4 gives null and
                    // index 2 asks for the provider at 3.
                    if (index1 != listControl.Count - 1)
                        retVal = listControl.GetListItemProviderAt(index1 + 1);
                    break;
                case NavigateDirection.PreviousSibling:
                    int index2 = listItemControl.ItemIndex;
                    // Index 0 has no previous sibling. FirstChild, LastChild and any other
                    // direction fall through to null, since a row has no children here.
                    if (index2 > 0)
                        retVal = listControl.GetListItemProviderAt(index2 - 1);
                    break;
            }
            return retVal;
        }

        public void SetFocus()
        {
            Select();
        }
        #endregion

        #region IRawElementProviderSimple Members
        public object GetPatternProvider(int patternId)
        {
            // Only the SelectionItem pattern is offered; returning this lets clients call Select
            // and read IsSelected.
            if (patternId.Equals(SelectionItemPatternIdentifiers.Pattern.Id))
                return this;
            return null;
        }

        public object GetPropertyValue(int propertyId)
        {
            // The Id is formatted as plain text, so Id 42 becomes "42".
            if (propertyId == AutomationElementIdentifiers.AutomationIdProperty.Id)
                return $"{listItemControl.Id}";

            if (propertyId == AutomationElementIdentifiers.NameProperty.Id)
                return listItemControl.Name ?? "";

            if (propertyId == AutomationElementIdentifiers.ControlTypeProperty.Id)
                return ControlType.ListItem.Id;

            if (propertyId == AutomationElementIdentifiers.HasKeyboardFocusProperty.Id)
            {
                int index = listItemControl.ItemIndex;
                // Both conditions must hold: a selected row in a list without focus reports false.
                return (listControl.SelectedIndex == index) && listControl.IsFocused;
            }

            if (propertyId == AutomationElementIdentifiers.IsControlElementProperty.Id)
                return true;

            if (propertyId == AutomationElementIdentifiers.IsContentElementProperty.Id)
                return true;

            if (propertyId == AutomationElementIdentifiers.IsKeyboardFocusableProperty.Id)
                return true;
            if (propertyId == AutomationElementIdentifiers.ItemStatusProperty.Id)
                return listItemControl.IsOnline;
            return null;
        }
        #endregion
        #region ISelectionItemProvider Members
        public void AddToSelection()
        {
            Select();
        }

        public void RemoveFromSelection()
        {

        }

        /// <summary>
        /// SetFocus and AddToSelection both route here, so each of them makes this row the
        /// control's selection.
        /// </summary>
        public void Select()
        {
            // make the listbox select me
            int index = listItemControl.ItemIndex;
            listControl.SelectItem(index);

            // redraw all the items
            InvalidateRect(System.IntPtr.Zero, System.IntPtr.Zero, false);
        }
        #endregion

        #region Provider Methods
        /// <summary>
        /// Hit testing and GetSelection are forwarded straight to the list control; neither belongs
        /// to the interfaces this class implements.
        /// </summary>
        public IRawElementProviderFragment ElementProviderFromPoint(double x, double y)
        {
            return listControl.ElementProviderFromPoint(x, y);
        }

        public IRawElementProviderSimple[] GetSelection()
        {
            return listControl.GetSelection();
        }

        #endregion

        #region Member Variables
        /// <summary>
        /// Source of this row's Id, ItemIndex, Name and online status.
        /// </summary>
        private readonly ZenteRix.Plugins.Automation.Interfaces.IAutomationListItem listItemControl;

        // the fragment root is the listProvider
        private readonly IRawElementProviderFragmentRoot fragmentRoot;

        // the listbox
        private readonly ZenteRix.Plugins.Automation.Interfaces.IAutomationListControl listControl;
        #endregion

    }
}
