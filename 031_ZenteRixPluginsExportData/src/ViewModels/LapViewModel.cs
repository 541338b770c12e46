/*
 * Wraps a Lap for binding, reading Index, Name and Timing straight from the model; only IsSelected
 * is held here.
 */
using ZenteRix.Api.Core.Presentation;
using ZenteRix.Plugins.ExportData.Interfaces;
using ZenteRix.Plugins.ExportData.Model;

namespace ZenteRix.Plugins.ExportData.ViewModels
{
    internal class LapViewModel : BindableBase
    {
        private bool isSelected;

        public int Index => Model.Index;

        public bool IsSelected
        {
            get => isSelected;
            // Raises IsSelected only on a real change; the pass-through properties raise nothing.
            set
            {
                if (value == isSelected) return;
                isSelected = value;
                OnPropertyChanged(nameof(IsSelected));
            }
        }

        public LapViewModel(Lap lap)
        {
            Model = lap;
        }

        public Lap Model { get; }

        public string Name => Model.Name;

        public ITimeBase Timing => Model.Timing;
    }
}
