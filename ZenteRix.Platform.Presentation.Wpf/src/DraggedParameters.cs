using System;
using System.Collections.Generic;
using ZenteRix.Api.Model;

namespace ZenteRix.Platform.Presentation.Wpf
{
    /// <summary>
    /// The payload of a parameter drag: the parameters dragged and the display they were dragged from.
    /// </summary>
    public sealed class DraggedParameters
    {
        public DraggedParameters(Guid sourceDisplayIdentifier, IReadOnlyList<ParameterSetModel> parameterSetModels)
        {
            SourceDisplayIdentifier = sourceDisplayIdentifier;
            ParameterSetModels = parameterSetModels;
        }

        public Guid SourceDisplayIdentifier { get; }

        public IReadOnlyList<ParameterSetModel> ParameterSetModels { get; }

        /// <summary>
        /// The same parameters, under the name some drop targets read.
        /// </summary>
        public IReadOnlyList<ParameterSetModel> Parameters => ParameterSetModels;
    }
}
