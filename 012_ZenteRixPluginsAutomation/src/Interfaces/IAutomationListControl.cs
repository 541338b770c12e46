/*
 * Contracts through which the automation providers read a list control and its rows: row geometry,
 * selection, focus, item count, item lookup and the window handle. Each IAutomationListItem
 * reports its own id, position, name and status, and IAutomationRangeValueControl exposes current,
 * minimum and maximum as longs.
 */
using System.Windows.Automation.Provider;

namespace ZenteRix.Plugins.Automation.Interfaces
{
    public interface IAutomationListControl
    {
        bool CanSelectMultiple { get; }
        bool IsFocused { get; }
        /// <summary>
        /// ListItemProvider places each row by multiplying this height by the row's ItemIndex, so
        /// all rows are treated as the same height.
        /// </summary>
        double ItemHeight { get; }
        int SelectedIndex { get; }
        IRawElementProviderFragment ElementProviderFromPoint(double x, double y);

        int Count { get; }
        IRawElementProviderFragment Focus { get; }
        System.IntPtr hWnd { get; }

        IAutomationListItem GetItemAt(int index);
        IRawElementProviderFragment GetListItemProviderAt(int index);
        IRawElementProviderFragment ListProvider { get; }
        string ControlName { get; }
        IRawElementProviderSimple[] GetSelection();
        /// <summary>
        /// Receives a client-area y coordinate; ListProvider range-checks the returned index, so an
        /// out-of-range result yields no element.
        /// </summary>
        int IndexFromY(double y);
        void SelectItem(int index);
    }

    public interface IAutomationListItem
    {
        bool IsOnline { get; }
        /// <summary>
        /// Used both as the row's runtime id and, formatted as text, as its AutomationId.
        /// </summary>
        int Id { get; }
        int ItemIndex { get; }
        string Name { get; }
    }

    public interface IAutomationRangeValueControl
    {
        long CurrentValue { get; }
        long MaxValue { get; }
        long MinValue { get; }
    }
}
