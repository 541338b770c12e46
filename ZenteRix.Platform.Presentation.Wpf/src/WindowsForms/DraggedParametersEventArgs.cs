using System;
using System.Collections.Generic;
using ZenteRix.Api.Model;

namespace ZenteRix.Platform.Presentation.Wpf.WindowsForms
{
    /// <summary>
    /// Parameters dropped on a control.
    /// </summary>
    public sealed class DraggedParametersEventArgs : EventArgs
    {
        /// <summary>
        /// Kept as given, so handlers see the very list the drop produced.
        /// </summary>
        public DraggedParametersEventArgs(IReadOnlyList<ParameterSetModel> parameterSetModels)
        {
            ParameterSetModels = parameterSetModels;
        }

        public IReadOnlyList<ParameterSetModel> ParameterSetModels { get; }
    }
}
