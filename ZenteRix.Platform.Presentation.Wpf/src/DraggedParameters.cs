using System;
using System.Collections.Generic;
using System.Linq;
using ZenteRix.Api.Data.Parameters;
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

        /// <summary>
        /// Parameters dragged from outside a display (the parameter browser): no source display.
        /// </summary>
        public DraggedParameters(IReadOnlyList<IParameterSet> parameterSets)
            : this(Guid.Empty, parameterSets.Select(p => new ParameterSetModel { Identifier = p.Identifier }).ToList())
        {
        }

        public Guid SourceDisplayIdentifier { get; }

        public IReadOnlyList<ParameterSetModel> ParameterSetModels { get; }

        /// <summary>
        /// The same parameters, under the name some drop targets read.
        /// </summary>
        public IReadOnlyList<ParameterSetModel> Parameters => ParameterSetModels;
    }
}
