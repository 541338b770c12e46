/*
 * Parameter event arguments that also carry the scatterplot display set the parameter was added
 * to.
 */
using ZenteRix.Api.Data.Parameters;
using ZenteRix.Plugins.Scatterplot.Interfaces.Scatterplot;

namespace ZenteRix.Plugins.Scatterplot.Input
{
    internal class DisplaySetParameterAddedEventArgs : ParameterControllerEventArgs
    {
        /// <summary>
        /// Copies the parameter and its set controller from the existing arguments, so the new
        /// instance keeps both.
        /// </summary>
        public DisplaySetParameterAddedEventArgs(ParameterControllerEventArgs parameterArgs, IScatterplotDisplaySet displaySet) : base(parameterArgs.Parameter, parameterArgs.ParameterSetController)
        {
            DisplaySet = displaySet;
        }

        public IScatterplotDisplaySet DisplaySet { get; }
    }
}
