using System;

namespace ZenteRix.Api.Presentation.ParameterBrowser
{
    /// <summary>
    /// How a display type presents a parameter selected in the parameter browser.
    /// </summary>
    public sealed class SelectedParameterPresenterRegistration
    {
        public SelectedParameterPresenterRegistration(string name, Type viewType, Type viewModelType, bool isDefault)
        {
            Name = name;
            ViewType = viewType;
            ViewModelType = viewModelType;
            IsDefault = isDefault;
        }

        public string Name { get; }

        public Type ViewType { get; }

        public Type ViewModelType { get; }

        public bool IsDefault { get; }
    }
}
