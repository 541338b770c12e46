using System;

namespace ZenteRix.Api
{
    /// <summary>
    /// Items that plug-ins add to the status bar: a view and the view model it shows.
    /// </summary>
    public interface IStatusBarRegistry
    {
        void Register(Type viewType, Type viewModelType);
    }
}
