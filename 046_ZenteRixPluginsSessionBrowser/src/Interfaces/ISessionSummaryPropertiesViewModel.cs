/*
 * Contract for the property list of a session summary. PropertiesList holds PropertyViewModel
 * items, and transient properties are added or updated either by name and value or as a ready
 * PropertyViewModel. UpdateSessionSummary takes a new summary.
 */
using System.ComponentModel;
using ZenteRix.Api;
using ZenteRix.Api.Data.Sessions;
using ZenteRix.Plugins.SessionBrowser.ViewModels;

namespace ZenteRix.Plugins.SessionBrowser.Interfaces
{
    public interface ISessionSummaryPropertiesViewModel
    {
        event PropertyChangedEventHandler PropertyChanged;

        DeferredNotificationObservableCollection<PropertyViewModel> PropertiesList { get; }

        void AddOrUpdateTransientProperty(string propertyName, object value);

        void AddOrUpdateTransientProperty(PropertyViewModel transientProperty);

        void ClearEmptyProperties();

        void SaveProperty(PropertyViewModel property);

        void UpdateSessionSummary(ISessionSummary newSessionSummary);
    }
}
