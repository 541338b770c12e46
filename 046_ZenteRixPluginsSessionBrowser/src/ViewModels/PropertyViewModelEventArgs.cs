using System;

namespace ZenteRix.Plugins.SessionBrowser.ViewModels
{
    /// <summary>
    /// Event args containing an PropertyViewModel.
    /// </summary>
    public class PropertyViewModelEventArgs : EventArgs
    {
        /// <summary>
        /// Initializes a new instance of the PropertyViewModelEventArgs class.
        /// </summary>
        public PropertyViewModelEventArgs(PropertyViewModel propertyViewModel)
        {
            // The property is settable, so a handler can replace the view model seen by later
            // handlers.
            this.PropertyViewModel = propertyViewModel;
        }

        /// <summary>
        /// Gets and sets the PropertyViewModel.
        /// </summary>
        public PropertyViewModel PropertyViewModel { get; set; }
    }
}
