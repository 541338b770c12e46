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

        public Type ViewType { get; }

        public Type ViewModelType { get; }
    }
}
