using System.Collections.Generic;
using ZenteRix.Api.Core;
using ZenteRix.Api.Data.Parameters;

namespace ZenteRix.Api.Presentation.ParameterBrowser
{
    /// <summary>
    /// The view model of a display type's presenter of the parameters selected in the parameter browser.
    /// </summary>
    public interface ISelectedParameterPresenterViewModel
    {
        IEnumerable<IParameterSetController> Parameters { get; set; }

        /// <summary>
        /// Takes the selected parameters of the display with the scope identity.
        /// </summary>
        void SetParameters(IScopeIdentity scopeIdentity);
    }
}
