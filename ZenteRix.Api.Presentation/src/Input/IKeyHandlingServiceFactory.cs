using System;

namespace ZenteRix.Api.Presentation.Input
{
    /// <summary>
    /// Creates the key handling service of a view model, known by its instance identifier.
    /// </summary>
    public interface IKeyHandlingServiceFactory
    {
        IKeyHandlingService Create(Guid viewModelId);
    }
}
