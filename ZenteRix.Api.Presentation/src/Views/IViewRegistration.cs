using System;

namespace ZenteRix.Api.Presentation.Views
{
    /// <summary>
    /// A view registered by name: the interface its view is resolved by and the interface of its view model.
    /// </summary>
    public interface IViewRegistration
    {
        string Name { get; }

        Type ViewInterface { get; }

        Type ViewModelInterface { get; }
    }
}
