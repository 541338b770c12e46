/*
 * One displayed parameter value in a session, with raw and display text, timestamp, stale flag,
 * foreground and background colors, icon and icon index, tooltip and width. Its key, lookup key
 * and name are read-only, and CompareTo accepts any object for ordering.
 */
using System;
using System.ComponentModel;
using System.Windows.Media;
using System.Windows.Media.Imaging;

using ZenteRix.Api.Presentation.ViewModels;

namespace ZenteRix.Plugins.Dashboard.Viewer.Interfaces.ViewModels
{
    internal interface IParameterDataViewModel : IViewModel, INotifyPropertyChanged, IDisposable
    {
        Color BackgroundColor { get; set; }
        string DisplayData { get; set; }
        Color ForegroundColor { get; set; }
        BitmapImage Icon { get; set; }
        int IconIndex { get; set; }
        bool IsStale { get; set; }
        Guid Key { get; }
        string LookupKey { get; }
        string Name { get; }
        string RawData { get; set; }
        bool ShowTooltip { get; set; }
        long Timestamp { get; set; }
        string TooltipText { get; set; }
        double Width { get; set; }
        int CompareTo(object other);
    }
}
