/*
 * Exposes a list control's window to UI Automation as the root of a fragment tree whose children
 * are ListItemProvider rows, and implements the Selection pattern with a single selection.
 * Geometry comes from Win32 calls on the control's hWnd: the client rectangle is inset and mapped
 * to screen coordinates, and hit testing maps screen points back to client space before asking the
 * control for a row index. Every child lookup goes through GetItemProviderByIndex, which checks
 * the index against Count, so an out-of-range index yields null, or an empty selection, instead of
 * an item provider.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Automation.Provider;
using ZenteRix.Plugins.Automation.Interfaces;

namespace ZenteRix.Plugins.Automation.Providers
{
    [System.Runtime.InteropServices.ComVisible(true)]
    [System.Security.Permissions.PermissionSet(System.Security.Permissions.SecurityAction.Demand, Name = "FullTrust")]
    public class ListProvider : IRawElementProviderFragmentRoot, ISelectionProvider
    {
        public ListProvider(IAutomationListControl listControl)
        {
            this.listControl = listControl;
        }

        #region IRawElementProviderFragment Members
        public Rect BoundingRectangle
        {
            get
            {
                // get the client bounds
                GetClientRect(listControl.hWnd, out var clientRectangle);

                // the items will be inset 2 Pixels, to allow for focus rects
                // inflate by a negative amount
                InflateRect(ref clientRectangle, -2, -2);

                // convert to a bounding rectangle
                var clientPoint = new Win32Point { x = clientRectangle.left, y = clientRectangle.top };
                // Only the top-left corner is moved to screen space; width and height are
                // unchanged by the move and are taken from the inset client rectangle.
                ClientToScreen(listControl.hWnd, ref clientPoint);

                // For a client area of 0,0,200,100, the inset gives 2,2,198,98, so the result is
                // 196 by 96, placed at the screen position of client point 2,2.
                return new Rect(new Point(clientPoint.x, clientPoint.y), new System.Windows.Size(clientRectangle.right - clientRectangle.left, clientRectangle.bottom - clientRectangle.top));
            }
        }

        [DllImport("user32.dll")]
        static extern bool ClientToScreen(System.IntPtr hWnd, ref Win32Point lpPoint);

        [DllImport("user32.dll")]
        static extern bool GetClientRect(System.IntPtr hWnd, out Win32Rect lpWin32Rect);

        [DllImport("user32.dll")]
        static extern bool InflateRect(ref Win32Rect lprc, int dx, int dy);

        internal struct Win32Rect // RECT
        {
            internal int left;
            internal int top;
            internal int right;
            internal int bottom;
        }

        internal struct Win32Point // POINT
        {
            internal int x;
            internal int y;
        }

        /// <summary>
        /// Virtual so a subclass can report multiple selection; GetSelection here still returns at
        /// most the one row at SelectedIndex.
        /// </summary>
        public virtual bool CanSelectMultiple => false;

        public IRawElementProviderFragmentRoot FragmentRoot
        {
            get
            {
                // The list is its own fragment root, which is also the root each ListItemProvider
                // it creates receives.
                return this;
            }
        }

        public IRawElementProviderSimple HostRawElementProvider
        {
            get
            {
                return null;
            }
        }

        public virtual bool IsSelectionRequired => false;

        public ProviderOptions ProviderOptions => ProviderOptions.ServerSideProvider;

        public IRawElementProviderSimple[] GetEmbeddedFragmentRoots()
        {
            return null;
        }

        public int[] GetRuntimeId()
        {
            // The runtime id is built from the list's window handle, so it stays the same
            // whenever items are added, removed or reordered.
            return new[] { unchecked((int)listControl.hWnd.ToInt64()) };
        }

        public IRawElementProviderFragment Navigate(NavigateDirection direction)
        {
            // FirstChild is index 0 and LastChild is Count - 1; for an empty list both are out of
            // range and give null. The root reports no parent or siblings.
            return direction switch
            {
                NavigateDirection.FirstChild => GetItemProviderByIndex(0),
                NavigateDirection.LastChild => GetItemProviderByIndex(listControl.Count - 1),
                _ => null,
            };
        }

        public void SetFocus()
        {
        }
        #endregion

        #region IRawElementProviderFragmentRoot Members
        [DllImport("user32.dll")]
        static extern bool ScreenToClient(System.IntPtr hWnd, ref Win32Point lpPoint);

        public IRawElementProviderFragment ElementProviderFromPoint(double x, double y)
        {
            // Convert from screen to client coordinates before letting the control figure
            // out which one of its items is at the passed location
            var clientPoint = new Win32Point { x = (int)x, y = (int)y };
            // The screen coordinates are truncated to int first, so 10.9 becomes 10;
            // ScreenToClient then rewrites the point in place.
            ScreenToClient(listControl.hWnd, ref clientPoint);
            // Only y matters because rows are stacked vertically, and IndexFromY chooses the row.
            int index = listControl.IndexFromY(clientPoint.y);

            // return the item provider for this index
            return GetItemProviderByIndex(index);
        }

        public IRawElementProviderFragment GetFocus()
        {
            // Focus is taken to be the selected row; a SelectedIndex outside 0 to Count - 1 gives
            // null.
            var i = listControl.SelectedIndex;
            return GetItemProviderByIndex(i);
        }
        #endregion

        #region IRawElementProviderSimple Members
        public virtual object GetPatternProvider(int patternId)
        {
            if (patternId.Equals(SelectionPatternIdentifiers.Pattern.Id))
                return this;
            return null;
        }

        public object GetPropertyValue(int propertyId)
        {
            // AutomationId and Name both come from ControlName, with null reported as an empty
            // string.
            if (propertyId == AutomationElementIdentifiers.AutomationIdProperty.Id || propertyId == AutomationElementIdentifiers.NameProperty.Id)
                return listControl.ControlName ?? "";

            if (propertyId == AutomationElementIdentifiers.ControlTypeProperty.Id)
                return ControlType.List.Id;
            // Unlike the rows, the list reports only keyboard focusability here and leaves other
            // properties to the default handling.
            if (propertyId == AutomationElementIdentifiers.IsKeyboardFocusableProperty.Id)
                return true;
            return null;
        }
        #endregion
        #region ISelectionProvider Members
        public virtual IRawElementProviderSimple[] GetSelection()
        {
            // Holds exactly one entry, or none when nothing is selected.
            var focus = GetFocus();
            return focus == null ? new IRawElementProviderSimple[0] : new IRawElementProviderSimple[] { focus };
        }
        #endregion
        #region Provider Methods
        public ListItemProvider GetItemProviderByIndex(int index)
        {
            // Each call builds a new ListItemProvider, so repeated calls for one index give
            // distinct objects; UI Automation tells rows apart by their runtime ids.
            if (index < 0 || index >= listControl.Count)
                return null;
            else
                return new ListItemProvider(this, listControl, listControl.GetItemAt(index));
        }
        #endregion

        #region Member Variables
        /// <summary>
        /// The only state the provider holds; geometry, items and selection are all read through it
        /// on each call.
        /// </summary>
        private readonly IAutomationListControl listControl;
        #endregion
    }
}
