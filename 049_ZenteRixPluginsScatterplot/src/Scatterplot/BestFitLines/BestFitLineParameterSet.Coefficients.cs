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
        private DelegateCommand<Guid> getDataSetBestfitLineCoefficientsCommand;

        // Created on first use, as the parameterless constructor is the one in BestFitLineParameterSet.cs:
        // invokes the coefficient action, when one is set, and overwrites ReferenceCoefficients
        // only when it returns a non-null array.
        public DelegateCommand<Guid> GetDataSetBestfitLineCoefficientsCommand
        {
            get => getDataSetBestfitLineCoefficientsCommand ??= new DelegateCommand<Guid>(data =>
            {
                double[] result = GetDataSetBestfitLineCoefficientsAction?.Invoke(data);
                if (result != null)
                {
                    ReferenceCoefficients = result;
                }
            });
            set => getDataSetBestfitLineCoefficientsCommand = value;
        }

        public Func<Guid, double[]> GetDataSetBestfitLineCoefficientsAction { get; set; }
    }
}
