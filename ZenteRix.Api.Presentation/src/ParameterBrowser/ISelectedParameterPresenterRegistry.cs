using System;

namespace ZenteRix.Api.Presentation.ParameterBrowser
{
    /// <summary>
    /// The presenters that display types give for a parameter selected in the parameter browser.
    /// </summary>
    public interface ISelectedParameterPresenterRegistry
    {
        void Register(string name, Type viewType, Type viewModelType, bool isDefault);

        SelectedParameterPresenterRegistration GetRegistration(string name);
    }
}
