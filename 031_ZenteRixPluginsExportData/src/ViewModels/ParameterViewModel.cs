/*
 * Bindable entry for one parameter: a display name and an identifier fixed at construction, plus
 * Available and IsSelected flags that the view can toggle.
 */
using ZenteRix.Api.Core.Presentation;

namespace ZenteRix.Plugins.ExportData.ViewModels
{
    internal class ParameterViewModel : BindableBase
    {
        private bool available;
        private bool isSelected;

        public ParameterViewModel(string displayName, string identifier)
        {
            DisplayName = displayName;
            Identifier = identifier;
        }

        public string Identifier { get; }

        public string DisplayName { get; }

        public bool Available
        {
            get => available;
            // Both flag setters return early on an unchanged value, so a notification fires only
            // when the flag really flips.
            set
            {
                if (value == available) return;
                available = value;
                OnPropertyChanged(nameof(Available));
            }
        }

        public bool IsSelected
        {
            get => isSelected;
            set
            {
                if (value == isSelected) return;
                isSelected = value;
                OnPropertyChanged(nameof(IsSelected));
            }
        }
    }
}
