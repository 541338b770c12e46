using System.ComponentModel;

namespace ZenteRix.Plugins.Scatterplot.Dialogs.Configuration
{
    /// <summary>
    /// The best fit line type.
    /// </summary>
    public enum LineType
    {
        /// <summary>
        /// Best Fit: <see cref = "BestFitLineParameterSetDialogViewModel.LineTypeText" />
        /// </summary>
        [Description("Best Fit")]
        BestFit,

        /// <summary>
        /// Reference: <see cref = "BestFitLineParameterSetDialogViewModel.LineTypeText" />
        /// </summary>
        [Description("Reference")]
        Reference,
    }
}
