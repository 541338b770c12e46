/*
 * Contract for the view model of the dialog that lists a scatterplot's best-fit lines: commands to
 * add, apply, close, edit and remove lines, the list of per-line view models, the available
 * display sets and the current selection.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Input;
using ZenteRix.Plugins.Scatterplot.Dialogs;
using ZenteRix.Plugins.Scatterplot.Interfaces.Scatterplot;

namespace ZenteRix.Plugins.Scatterplot.Interfaces
{
    internal interface IBestFitLinesEditorDialogViewModel
    {
        #region Command properties

        ICommand AddButtonCommand { get; }

        ICommand ApplyButtonCommand { get; }

        ICommand CloseButtonCommand { get; }

        ICommand PropertiesButtonCommand { get; }

        ICommand RemoveButtonCommand { get; }
        #endregion

        #region IBestFitLinesEditorDialogViewModel implementation

        ObservableCollection<BestFitLineParameterSetDialogViewModel> BestFitLineParameterSets { get; }

        IReadOnlyList<IScatterplotDisplaySet> DisplaySets { get; }

        IBestFitLineParameterSet SelectedBestFitLineParameterSet { get; set; }
        #endregion

        #region Public methods

        /// <summary>
        /// Opens the dialog for a new line owned by the given window, seeded with the given
        /// relative points.
        /// </summary>
        void AddLinearReferenceLineWithCoefficients(Window view, double[] relativePoints);

        #endregion
    }
}
