/*
 * Pairs a rectangle with a parameter controller as an ISelectionBox. Both values are fixed by the
 * constructor and exposed through get-only properties, so the pairing cannot change afterwards.
 */
using ZenteRix.Api.Data.Parameters;
using ZenteRix.Plugins.Scatterplot.Data;
using ZenteRix.Plugins.Scatterplot.Interfaces;

namespace ZenteRix.Plugins.Scatterplot.Scatterplot.Axis
{
    public class ParameterSelectionBox : ISelectionBox
    {
        public ParameterSelectionBox(RectangleF rect, IParameterController parameter)
        {
            Rectangle = rect;
            Parameter = parameter;
        }

        public IParameterController Parameter { get; }
        public RectangleF Rectangle { get; }
    }
}
