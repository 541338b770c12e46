/*
 * Contract for the view model behind one best-fit line's settings dialog: its commands, the
 * display set chosen from a list, line colour, fitting order, axis limits and read-only display
 * texts, plus methods to load, edit and commit the line.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using System.Windows.Media;
using ZenteRix.Api.Presentation.Commands;
using ZenteRix.Plugins.Scatterplot.Interfaces.Scatterplot;

namespace ZenteRix.Plugins.Scatterplot.Interfaces
{
    /// <summary>
    /// View model for editing the settings of a single best fit line.
    /// </summary>
    internal interface IBestFitLineParameterSetDialogViewModel
    {
        #region Command properties

        ICommand AutoCalculateCoefficientsButtonCommand { get; }

        ICommand CancelButtonCommand { get; }

        ICommand OkButtonCommand { get; }
        #endregion

        #region Properties

        IReadOnlyList<IScatterplotDisplaySet> DisplaySets { get; }

        bool HasKeyboardFocus { get; set; }

        /// <summary>
        /// The editor dialog adds a newly created line to its list only when this is true after the
        /// child dialog closes.
        /// </summary>
        bool IsDirty { get; }

        IScatterplotDisplaySet SelectedDisplay { get; set; }

        Color LineColor { get; set; }

        string LineTypeText { get; }

        string FormulaText { get; }

        bool ForceOrder { get; set; }

        int Order { get; set; }

        bool LimitXAxis { get; set; }

        double XAxisMax { get; set; }

        double XAxisMin { get; set; }

        bool LimitYAxis { get; set; }

        double YAxisMax { get; set; }

        double YAxisMin { get; set; }

        string XParameterName { get; }

        string YParameterName { get; }

        string OrderText { get; }

        double[] RelativePoints { get; set; }

        string XLimitsText { get; }

        string YLimitsText { get; }
        #endregion

        #region Methods

        /// <summary>
        /// The editor passes a null model for a new line, together with the first display set and
        /// its coefficient command.
        /// </summary>
        void Initialise(IBestFitLineParameterSet data, IReadOnlyList<IScatterplotDisplaySet> displaySets, IScatterplotDisplaySet selectedDisplaySet, DelegateCommand<Guid> getCurrentDataSetBestfitLineCoefficients);

        void InitialiseLimits(double xMin, double xMax, double yMin, double yMax);

        void SetPropertyValue<T>(ref T storage, T value, [CallerMemberName] string propertyName = null);

        void CheckChangesSaved();

        void CommitEdit();

        void RollbackEdit();

        /// <summary>
        /// The editor calls this for each item before it clones the item's model.
        /// </summary>
        void CommitModelChanges();
        #endregion
    }
}
