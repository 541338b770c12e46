using System;
using ZenteRix.Api.Presentation.Commands;

namespace ZenteRix.Plugins.Scatterplot.Scatterplot.BestFitLines
{
    /// <summary>
    /// Provides best fit data that should be associated with a scatterplot viewport.
    /// </summary>
    /// <remarks>
    /// Second file of the class: it adds the command and action that fetch a display set's best fit
    /// coefficients; the members it repeated from BestFitLineParameterSet.cs are kept there once.
    /// </remarks>
    public partial class BestFitLineParameterSet
    {
        public DelegateCommand<Guid> GetDataSetBestfitLineCoefficientsCommand { get; set; }

        public Func<Guid, double[]> GetDataSetBestfitLineCoefficientsAction { get; set; }
    }
}
