using System.Windows.Media;

using ZenteRix.Api.Core.Sessions;
using SELNEVO.Core;

namespace ZenteRix.Plugins.ParameterBrowser.Interfaces
{
    /// <summary>
    /// A public versions of <see cref="CompositeSessionControllerViewModel" /> that
    /// only implements non-critical public members.
    /// </summary>
    internal interface ICompositeSessionControllerViewModel
    {
        /// <summary>
        /// Gets the identifier to use when referring to a particular provider instance.
        /// </summary>
        CompositeSessionIdentifier InstanceIdentifier { get; }

        /// <summary>
        /// Gets the human-readable identifier for display.
        /// </summary>
        string SessionIdentifier { get; }

        /// <summary>
        /// Gets the human-readable session name for display.
        /// </summary>
        string Name { get; }

        /// <summary>
        /// Gets the slot color to use for display, if the session defines one.
        /// </summary>
        Color SlotColor { get; }

        /// <summary>
        /// Gets the key to use to look parameters up by.
        /// </summary>
        CompositeSessionKey Key { get; }
    }
}
