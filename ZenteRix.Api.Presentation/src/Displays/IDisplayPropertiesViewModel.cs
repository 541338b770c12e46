using System.ComponentModel;
using ZenteRix.Api.Presentation.ViewModels;

namespace ZenteRix.Api.Presentation.Displays
{
    /// <summary>
    /// The view model of a display's properties (shown in the property grid).
    /// </summary>
    public interface IDisplayPropertiesViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// The display whose properties are edited.
        /// </summary>
        IDisplayViewModel DisplayViewModel { get; }

        void SetDisplayViewModel(IDisplayViewModel displayViewModel);
    }
}
