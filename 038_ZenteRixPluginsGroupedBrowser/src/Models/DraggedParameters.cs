/*
 * Payload of a parameter drag: the identifier of the display the drag started from and the dragged
 * parameter items. Both are set once; the list is held by reference, not copied.
 */
using System;
using System.Collections.Generic;

using ZenteRix.Api.Core.Presentation;
using ZenteRix.Plugins.GroupedBrowser.Interfaces;

namespace ZenteRix.Plugins.GroupedBrowser.Models
{
    public class DraggedParameters
    {
        #region Constructors

        public DraggedParameters([NotNull] Guid sourceDisplayIdentifier,
                                 [NotNull] IReadOnlyList<IParameterBrowserGroupItem> parameters)
        {
            SourceDisplayIdentifier = sourceDisplayIdentifier;
            Parameters = parameters;
        }

        #endregion

        #region Properties

        public Guid SourceDisplayIdentifier { get; }

        public IReadOnlyList<IParameterBrowserGroupItem> Parameters { get; }

        #endregion
    }
}
