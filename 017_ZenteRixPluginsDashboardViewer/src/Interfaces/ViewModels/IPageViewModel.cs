/*
 * One dashboard page that holds its live sessions, parameter column definitions and context menu
 * items in deferred-notification collections. It also carries sort column and direction, font
 * family and size, name, and selection state. Sessions can be fetched by string key, and data
 * logging is started and stopped for each page.
 */
using System;
using System.ComponentModel;

using ZenteRix.Api;
using ZenteRix.Api.Presentation.Menu;
using ZenteRix.Api.Presentation.ViewModels;

namespace ZenteRix.Plugins.Dashboard.Viewer.Interfaces.ViewModels
{
    internal interface IPageViewModel : IViewModel, INotifyPropertyChanged, IDisposable
    {
        ILiveSessionViewModel this[string key] { get; }
        bool CanUserSortColumns { get; set; }
        DeferredNotificationObservableCollection<IContextMenuItemViewModel> ContextMenuItems { get; }
        string FontFamily { get; set; }
        int FontSize { get; set; }
        bool IsSelected { get; set; }
        DeferredNotificationObservableCollection<ILiveSessionViewModel> LiveSessions { get; }
        string Name { get; set; }
        DeferredNotificationObservableCollection<IColumnDefinition> ParameterColumns { get; }
        IColumnDefinition SortColumn { get; set; }
        SortDirection SortDirection { get; set; }
        void Reset();
        void StartDataLogging();
        void StopDataLogging();
    }
}
