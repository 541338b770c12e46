using System;

namespace ZenteRix.Api.Presentation.Views
{
    public sealed class ViewRegistration : IViewRegistration
    {
        public ViewRegistration(string name, Type viewInterface, Type viewModelInterface)
        {
            Name = name;
            ViewInterface = viewInterface;
            ViewModelInterface = viewModelInterface;
        }

        public string Name { get; }

        public Type ViewInterface { get; }

        public Type ViewModelInterface { get; }
    }
}
