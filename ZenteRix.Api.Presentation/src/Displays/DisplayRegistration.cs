using System;

namespace ZenteRix.Api.Presentation.Displays
{
    public sealed class DisplayRegistration : IDisplayRegistration
    {
        public DisplayRegistration(string displayType, Type viewType, Type viewModelType)
        {
            DisplayType = displayType;
            ViewType = viewType;
            ViewModelType = viewModelType;
        }

        public string DisplayType { get; }

        public string DisplayName => MenuRegistration?.Name ?? DisplayType;

        public Type ViewType { get; set; }

        public Type ViewModelType { get; set; }

        public DisplayCommandRegistration MenuRegistration { get; set; }

        public DisplayCapabilities Capabilities { get; set; }
    }
}
