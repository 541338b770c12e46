/*
 * Backs a dialog that edits one scatterplot line (a best-fit or a reference line) by holding
 * working copies of the model's settings in its own fields. Initialise loads those fields from the
 * model, and every public setter then goes through SetPropertyValue. That method keeps the first
 * value each property had before editing, so Cancel or CheckChangesSaved can roll back by
 * reflection and OK can keep the edits. CommitModelChanges later writes the edited values to the
 * model, and only when something changed. A reference line can also be built from four relative
 * plot points, which yield a gradient, an intercept and axis limits, and coefficients found for
 * the current data arrive through a signal-bus subscription.
 */
using System;
using System.Collections.Generic;
using System.Reactive.Disposables;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using ZenteRix.Api.Core.Signals;
using ZenteRix.Api.Data.Parameters;
using ZenteRix.Api.Presentation.Commands;
using ZenteRix.Api.Presentation.Dialogs;
using ZenteRix.Api.Presentation.ViewModels;
using ZenteRix.Plugins.Scatterplot.Properties;
using ZenteRix.Plugins.Scatterplot.Scatterplot.BestFitLines;
using ZenteRix.Plugins.Scatterplot.Scatterplot.Signals;
using ZenteRix.Plugins.Scatterplot.Scatterplot.ColorBar;
using ZenteRix.Plugins.Scatterplot.Interfaces;
using ZenteRix.Plugins.Scatterplot.Interfaces.Scatterplot;

namespace ZenteRix.Plugins.Scatterplot.Dialogs
{
    internal sealed class BestFitLineParameterSetDialogViewModel : WrapperViewModel<IBestFitLineParameterSet>, IBestFitLineParameterSetDialogViewModel
    {
        /// <summary>
        /// Shows the validation error when OK is pressed with an axis range whose minimum is not
        /// below its maximum.
        /// </summary>
        private readonly IDialogProvider dialogProvider;
        /// <summary>
        /// Set by OK and read once by CheckChangesSaved, which then resets it, so each dialog
        /// session needs its own OK to keep its edits.
        /// </summary>
        private bool changesSaved;
        /// <summary>
        /// Holds the signal subscription made in SubscribeToSignals; both OK and Cancel dispose it
        /// when the dialog closes.
        /// </summary>
        private readonly CompositeDisposable subscribedSignals = new CompositeDisposable();
        /// <summary>
        /// Keyed by property name, this holds the value each property had before its first change
        /// since the last CommitEdit; RollbackEdit writes these values back.
        /// </summary>
        private readonly IDictionary<string, object> valuesBeforeEdit = new Dictionary<string, object>();
        private IScatterplotDisplaySet displaySet;
        private bool forceOrder;
        private bool includeLimits;
        private bool isReference;
        private bool limitXAxis;
        private bool limitYAxis;
        private bool showFormula;
        private Color lineColor;
        private int order;
        private int decimalPlaces;
        private double xAxisMax;
        private double xAxisMin;
        private double yAxisMax;
        private double yAxisMin;
        private double coefficientConstant;
        private double coefficient1stDegree;
        private double coefficient2ndDegree;
        private double coefficient3rdDegree;
        private double coefficient4thDegree;
        private double coefficient5thDegree;
        private string formulaSuffix;
        /// <summary>
        /// Supplied by the caller and run with the selected display set's identifier by the
        /// auto-calculate button; the resulting coefficients come back through
        /// CurrentSampleSetBestFitLineCalculated rather than as a return value.
        /// </summary>
        private DelegateCommand<Guid> getCurrentDataSetBestfitLineCoefficients;
        private readonly ISignalBus signalBus;
        /// <summary>
        /// Expected as four values (x1, y1, x2, y2) in plot-relative units, where 0 and 1 are the
        /// visible axis edges; any other length is ignored by the calculation.
        /// </summary>
        private double[] relativePoints;

        /// <summary>
        /// Passes a null model to the base, so Initialise must be called before use; Initialise
        /// then creates a model for the first display set and sets the auto-calculate command,
        /// which stays null until then.
        /// </summary>
        public BestFitLineParameterSetDialogViewModel(IDialogProvider dialogProvider, ISignalBus signalBus)
            : base(null)
        {
            this.dialogProvider = dialogProvider;
            this.signalBus = signalBus;

            this.CancelButtonCommand = new DelegateCommand<Window>(this.ExecuteCancelButtonCommand);
            this.OkButtonCommand = new DelegateCommand<Window>(this.ExecuteOkButtonCommand);
            this.AutoCalculateCoefficientsButtonCommand = new DelegateCommand<Window>(ExecuteAutoCalculateCoefficientsButtonCommand);
        }

        /// <summary>
        /// The model's DisplaySetIdentifier must match an entry in displaySets, because Initialise
        /// reads the identifier of the display set looked up here.
        /// </summary>
        internal BestFitLineParameterSetDialogViewModel(IDialogProvider dialogProvider, ISignalBus signalBus,
            IReadOnlyList<IScatterplotDisplaySet> displaySets, IBestFitLineParameterSet model, DelegateCommand<Guid> getCurrentDataSetBestfitLineCoefficients)
            : base(model)
        {
            this.dialogProvider = dialogProvider;
            this.signalBus = signalBus;
            this.DisplaySets = displaySets;
            IScatterplotDisplaySet displaySet = this.GetDisplaySet(model.DisplaySetIdentifier);

            this.CancelButtonCommand = new DelegateCommand<Window>(this.ExecuteCancelButtonCommand);
            this.OkButtonCommand = new DelegateCommand<Window>(this.ExecuteOkButtonCommand);
            this.AutoCalculateCoefficientsButtonCommand = new DelegateCommand<Window>(ExecuteAutoCalculateCoefficientsButtonCommand);
            this.getCurrentDataSetBestfitLineCoefficients = getCurrentDataSetBestfitLineCoefficients;
            this.Initialise(this.Model, displaySets, displaySet, getCurrentDataSetBestfitLineCoefficients);
        }

        public ICommand AutoCalculateCoefficientsButtonCommand { get; }

        public ICommand CancelButtonCommand { get; }

        public ICommand OkButtonCommand { get; }

        /// <summary>
        /// The six coefficient properties hold the polynomial terms from the constant up to the
        /// fifth degree, mapped to ReferenceCoefficients indexes 0 to 5.
        /// </summary>
        public double CoefficientConstant
        {
            get => coefficientConstant;
            set => this.SetPropertyValue(ref coefficientConstant, value);
        }

        public double Coefficient1stDegree
        {
            get => coefficient1stDegree;
            set => this.SetPropertyValue(ref coefficient1stDegree, value);
        }

        public double Coefficient2ndDegree
        {
            get => coefficient2ndDegree;
            set => this.SetPropertyValue(ref coefficient2ndDegree, value);
        }

        public double Coefficient3rdDegree
        {
            get => coefficient3rdDegree;
            set => this.SetPropertyValue(ref coefficient3rdDegree, value);
        }

        public double Coefficient4thDegree
        {
            get => coefficient4thDegree;
            set => this.SetPropertyValue(ref coefficient4thDegree, value);
        }

        public double Coefficient5thDegree
        {
            get => coefficient5thDegree;
            set => this.SetPropertyValue(ref coefficient5thDegree, value);
        }
        
        public int DecimalPlaces
        {
            get => decimalPlaces;
            set => this.SetPropertyValue(ref decimalPlaces, value);
        }

        public IReadOnlyList<IScatterplotDisplaySet> DisplaySets { get; private set; }

        public bool ForceOrder
        {
            get => forceOrder;
            set => SetPropertyValue(ref forceOrder, value);
        }

        public string FormulaSuffix
        {
            get => this.formulaSuffix;
            set => this.SetPropertyValue(ref this.formulaSuffix, value);
        }

        /// <summary>
        /// Rebuilt on every read from the current coefficients, so it always reflects the latest
        /// values.
        /// </summary>
        public string FormulaText => GetReferenceFormula();

        public bool IsReference
        {
            get => isReference;
            set => this.SetPropertyValue(ref isReference, value);
        }

        public bool HasKeyboardFocus { get; set; }

        public bool IncludeLimits
        {
            get => includeLimits;
            set => SetPropertyValue(ref includeLimits, value);
        }

        /// <summary>
        /// Becomes true when any SetPropertyValue call actually changes a value, or when Initialise
        /// creates a new model; it is cleared by CommitModelChanges or by the rollback in
        /// CheckChangesSaved.
        /// </summary>
        public bool IsDirty { get; private set; }

        public bool LimitXAxis
        {
            get => limitXAxis;
            set
            {
                this.SetPropertyValue(ref limitXAxis, value);
                // ShowIncludeLimitsOption depends on both axis-limit flags, so the view is told to
                // re-read it whenever either flag is set.
                this.OnPropertyChanged(nameof(ShowIncludeLimitsOption));
            }
        }

        public bool LimitYAxis
        {
            get => limitYAxis;
            set
            {
                this.SetPropertyValue(ref limitYAxis, value);
                this.OnPropertyChanged(nameof(ShowIncludeLimitsOption));
            }
        }

        public Color LineColor
        {
            get => lineColor;
            set => this.SetPropertyValue(ref lineColor, value);
        }

        public string LineTypeText => this.IsReference ? Resources.Reference : Resources.BestFit;

        public int MaxOrder => this.Model.MaxOrder;

        public int Order
        {
            get => this.order;
            set => this.SetPropertyValue(ref this.order, value);
        }

        /// <summary>
        /// Reference lines always show NotApplicable; best-fit lines show the order number only
        /// when ForceOrder is on and show Unspecified otherwise.
        /// </summary>
        public string OrderText => !this.IsReference ? this.ForceOrder ? this.Order.ToString() : Resources.Unspecified : Resources.NotApplicable;

        public double[] RelativePoints
        {
            get => this.relativePoints;
            set
            {
                this.relativePoints = value;
                // Assigning any non-null array marks the line as a reference line and null clears
                // that mark; the recalculation that follows returns early unless exactly four
                // values were given.
                this.IsReference = value != null;
                this.CalculateGradientInterceptAndLimitsBasedOnRelativePoints();
            }
        }

        public IScatterplotDisplaySet SelectedDisplay
        {
            get => displaySet;
            set
            {
                // Records the previous selection's identifier so that the refresh below runs only
                // when the selection moves to a different display set.
                Guid displaySetIdentifierBeforeSelection = Guid.Empty;

                if (this.displaySet != null)
                {
                    displaySetIdentifierBeforeSelection = this.displaySet.InstanceIdentifier;
                }

                // The new value is dereferenced just below, so a null selection is not supported.
                this.SetPropertyValue(ref displaySet, value);

                // On a real change, the limits are reset to the new display's visible ranges and
                // the line takes the display's colour; any stored relative points are then
                // re-applied against the new axes.
                if (this.displaySet.InstanceIdentifier != displaySetIdentifierBeforeSelection)
                {
                    // trigger a recalculation of the min, max, and gradient/intercept... Which is difficult with a push button; 
                    // but can be trigger by resetting the relative points. Do a funny chained dependency so the first reference point is being saved in case they don't calc it first
                    IParameterController xPC = this.displaySet.ParameterControllers[0];
                    // Index 0 is the x-axis parameter controller and index 1 the y-axis one, the
                    // same convention used throughout this class.
                    IParameterController yPC = this.displaySet.ParameterControllers[1];
                    this.XAxisMin = xPC.DisplayMinimum;
                    this.XAxisMax = xPC.DisplayMaximum;
                    this.YAxisMin = yPC.DisplayMinimum;
                    this.YAxisMax = yPC.DisplayMaximum;
                    this.LineColor = this.displaySet.Color.ToMediaColor();
                    this.CalculateGradientInterceptAndLimitsBasedOnRelativePoints();
                }
            }
        }

        public bool ShowDecimalPlaceOption => this.ShowFormula;

        /// <summary>
        /// The include-limits option is offered only when the formula is shown and at least one
        /// axis is limited.
        /// </summary>
        public bool ShowIncludeLimitsOption => this.ShowFormula && (this.LimitXAxis || this.LimitYAxis);

        public bool ShowFormula
        {
            get => this.showFormula;
            set
            {
                this.SetPropertyValue(ref this.showFormula, value);
                this.OnPropertyChanged(nameof(ShowDecimalPlaceOption));
                this.OnPropertyChanged(nameof(ShowIncludeLimitsOption));
            }
        }

        public double XAxisMax
        {
            get => xAxisMax;
            set => this.SetPropertyValue(ref xAxisMax, value);
        }

        public double XAxisMin
        {
            get => xAxisMin;
            set => this.SetPropertyValue(ref xAxisMin, value);
        }

        /// <summary>
        /// Shows the raw values as "min, max" with no rounding, or Unspecified when the x-axis is
        /// not limited.
        /// </summary>
        public string XLimitsText => this.LimitXAxis ? $"{XAxisMin}, {XAxisMax}" : Resources.Unspecified;


        public string XParameterName => this.SelectedDisplay == null ? String.Empty : this.SelectedDisplay.ParameterControllers[0].DisplayName;

        public double YAxisMax
        {
            get => yAxisMax;
            set => this.SetPropertyValue(ref yAxisMax, value);
        }

        public double YAxisMin
        {
            get => yAxisMin;
            set => this.SetPropertyValue(ref yAxisMin, value);
        }

        public string YLimitsText => LimitYAxis ? $"{YAxisMin}, {YAxisMax}" : Resources.Unspecified;


        public string YParameterName => this.SelectedDisplay == null ? String.Empty : this.SelectedDisplay.ParameterControllers[1].DisplayName;

        /// <summary>
        /// Meant to run after the dialog closes: without a preceding OK it restores the pre-edit
        /// values and clears IsDirty, and after an OK it only re-arms the flag for the next
        /// session.
        /// </summary>
        public void CheckChangesSaved()
        {
            if (!this.changesSaved)
            {
                this.RollbackEdit();
                this.IsDirty = false;
            }
            else
            {
                this.changesSaved = false;
            }
        }

        public void CommitEdit()
        {
            // Clearing the snapshot makes the accepted values the new baseline, so a later
            // rollback cannot undo them.
            this.valuesBeforeEdit.Clear();
            this.OnPropertyChanged(string.Empty);
        }

        public void CommitModelChanges()
        {
            // Returns without doing anything when nothing changed, which leaves the model
            // untouched.
            if (!this.IsDirty)
            {
                return;
            }

            // Every edited setting is copied back to the model; this requires a non-null
            // SelectedDisplay and at least six ReferenceCoefficients entries.
            this.Model.DisplaySetIdentifier = this.SelectedDisplay.InstanceIdentifier;
            this.Model.DisplaySetIndex = this.SelectedDisplay.DisplayIndex;
            this.Model.ColorDetail = new ColorDetails(this.LineColor.ToAtlasColor(), true);
            this.Model.DecimalPlaces = this.DecimalPlaces;
            this.Model.IsReference = this.IsReference;
            this.Model.ForceOrder = this.ForceOrder;
            this.Model.Order = this.Order;
            this.Model.LimitXAxis = this.LimitXAxis;
            this.Model.XAxisMin = this.XAxisMin;
            this.Model.XAxisMax = this.XAxisMax;
            this.Model.LimitYAxis = this.LimitYAxis;
            this.Model.YAxisMin = this.YAxisMin;
            this.Model.YAxisMax = this.YAxisMax;
            this.Model.ShowFormula = this.ShowFormula;
            this.Model.ShowLimitsInFormula = this.IncludeLimits;
            this.Model.FormulaSuffix = this.FormulaSuffix;
            this.Model.ReferenceCoefficients[0] = this.CoefficientConstant;
            this.Model.ReferenceCoefficients[1] = this.Coefficient1stDegree;
            this.Model.ReferenceCoefficients[2] = this.Coefficient2ndDegree;
            this.Model.ReferenceCoefficients[3] = this.Coefficient3rdDegree;
            this.Model.ReferenceCoefficients[4] = this.Coefficient4thDegree;
            this.Model.ReferenceCoefficients[5] = this.Coefficient5thDegree;

            // The parameter names are taken from the selected display at commit time, so they
            // follow whichever display set was chosen in the dialog.
            IParameterController xPC = this.SelectedDisplay.ParameterControllers[0];
            IParameterController yPC = this.SelectedDisplay.ParameterControllers[1];
            this.Model.XParameterName = xPC.DisplayName;
            this.Model.YParameterName = yPC.DisplayName;
            this.IsDirty = false;
        }

        /// <summary>
        /// Most settings are written straight to their backing fields, which bypasses
        /// SetPropertyValue, so they create no snapshot entries and do not set IsDirty.
        /// </summary>
        public void Initialise(IBestFitLineParameterSet data, IReadOnlyList<IScatterplotDisplaySet> displaySets, IScatterplotDisplaySet selectedDisplaySet, DelegateCommand<Guid> getCurrentDataSetBestfitLineCoefficients)
        {
            bool newInitialisation = this.Model == null;

            if (newInitialisation)
            {
                // With no model yet, a fresh parameter set is built for the first display set;
                // displaySets must therefore hold at least one entry.
                this.Model = new BestFitLineParameterSet(displaySets[0]);
            }
            this.DisplaySets = displaySets;
            this.OnPropertyChanged(nameof(this.DisplaySets));
            // Relies on DisplaySets having just been replaced, because GetDisplaySet searches that
            // property.
            this.displaySet = this.GetDisplaySet(selectedDisplaySet.InstanceIdentifier);
            this.lineColor = this.Model.ColorDetail.Color.ToMediaColor();
            this.isReference = this.Model.IsReference;
            this.forceOrder = this.Model.ForceOrder;
            this.order = this.Model.Order;
            this.limitXAxis = this.Model.LimitXAxis;
            this.limitYAxis = this.Model.LimitYAxis;
            this.xAxisMax = this.Model.XAxisMax;
            this.xAxisMin = this.Model.XAxisMin;
            this.yAxisMax = this.Model.YAxisMax;
            this.yAxisMin = this.Model.YAxisMin;
            this.decimalPlaces = this.Model.DecimalPlaces;
            this.showFormula = this.Model.ShowFormula;
            this.includeLimits = this.Model.ShowLimitsInFormula;
            // The coefficients go through their property setters and so do enter the snapshot, but
            // the IsDirty assignment at the end overrides the dirty flag they set.
            this.CoefficientConstant = this.Model.ReferenceCoefficients[0];
            this.Coefficient1stDegree = this.Model.ReferenceCoefficients[1];
            this.Coefficient2ndDegree = this.Model.ReferenceCoefficients[2];
            this.Coefficient3rdDegree = this.Model.ReferenceCoefficients[3];
            this.Coefficient4thDegree = this.Model.ReferenceCoefficients[4];
            this.Coefficient5thDegree = this.Model.ReferenceCoefficients[5];
            this.getCurrentDataSetBestfitLineCoefficients = getCurrentDataSetBestfitLineCoefficients;
            this.changesSaved = false;
            // Each call adds another subscription to the shared composite.
            this.SubscribeToSignals();

            // A newly created model starts dirty, so CommitModelChanges will write it out even if
            // the user changes nothing.
            this.IsDirty = newInitialisation;
        }

        /// <summary>
        /// Turns on an axis limit only when the given range differs from the current one by more
        /// than 0.005 at either end. For example, a current x range of 0..10 with a given range of
        /// 0..10.003 is left alone, while 0..9.9 turns LimitXAxis on and stores 0..9.9; this method
        /// never turns a limit off.
        /// </summary>
        public void InitialiseLimits(double xMin, double xMax, double yMin, double yMax)
        {
            if (Math.Abs(this.XAxisMin - xMin) > .005 || Math.Abs(this.XAxisMax - xMax) > .005)
            {
                this.LimitXAxis = true;
                this.XAxisMin = xMin;
                this.XAxisMax = xMax;
            }

            if (Math.Abs(this.YAxisMin - yMin) > .005 || Math.Abs(this.YAxisMax - yMax) > .005)
            {
                this.LimitYAxis = true;
                this.YAxisMin = yMin;
                this.YAxisMax = yMax;
            }
        }

        /// <summary>
        /// Each saved value is written back through its public instance setter found by name, so
        /// the setters' side effects run again. Names without a matching public property are
        /// skipped, and CommitEdit then empties the snapshot.
        /// </summary>
        public void RollbackEdit()
        {
            if (this.valuesBeforeEdit.Count > 0)
            {
                foreach (var property in valuesBeforeEdit)
                {
                    var prop = GetType().GetProperty(property.Key, BindingFlags.Instance | BindingFlags.Public);
                    if (prop != null)
                    {
                        prop.SetValue(this, property.Value);
                    }
                }

                this.CommitEdit();
            }
        }

        /// <summary>
        /// Only the first write to each name since the last CommitEdit is recorded, so a later
        /// rollback returns to the original value. For example, changing Order from 2 to 3 and then
        /// to 4 keeps 2 in the snapshot, and IsDirty is set only when SetProperty reports that the
        /// value actually changed.
        /// </summary>
        public void SetPropertyValue<T>(ref T storage, T value, [CallerMemberName]String propertyName = null)
        {
            if (!this.valuesBeforeEdit.ContainsKey(propertyName))
            {
                this.valuesBeforeEdit[propertyName] = storage;
            }

            if (this.SetProperty(ref storage, value, propertyName))
            {
                this.IsDirty = true;
            }
        }

        private void CalculateGradientInterceptAndLimitsBasedOnRelativePoints()
        {
            // Returns early unless the four values x1, y1, x2, y2 are present.
            if (this.RelativePoints == null || this.RelativePoints.Length != 4)
            {
                return;
            }

            double x1Rel = this.relativePoints[0];
            double y1Rel = this.relativePoints[1];
            double x2Rel = this.relativePoints[2];
            double y2Rel = this.relativePoints[3];


            IParameterController xPC = this.SelectedDisplay.ParameterControllers[0];
            IParameterController yPC = this.SelectedDisplay.ParameterControllers[1];

            double xMax = xPC.DisplayMaximum;
            double xMin = xPC.DisplayMinimum;
            double yMax = yPC.DisplayMaximum;
            double yMin = yPC.DisplayMinimum;

            double rangeX = xMax - xMin;
            double rangeY = yMax - yMin;
            // The slope is measured in relative (0..1) plot units and scaled by rangeY / rangeX
            // into axis units; a near-zero vertical or horizontal difference yields a flat line,
            // which avoids dividing by zero when both points share an x. Example: points (0.2, 0.2) and
            // (0.8, 0.8) on x 0..10 and y 0..100 give slope 1 × (100 / 10) = 10.
            double gradient = (Math.Abs(y1Rel - y2Rel) < 0.0001 || Math.Abs(x1Rel - x2Rel) < 0.0001 ? 0 : (y1Rel - y2Rel) / (x1Rel - x2Rel)) * (rangeY / rangeX);
            // Like the intercept and the limits below, the gradient is rounded to two decimal
            // places before it is stored.
            this.Coefficient1stDegree = Math.Round(gradient, 2);

            // Converts relative values to axis units as min + relative × range. Continuing the
            // example above, x1 = 0.2 gives 2 and y1 = 0.2 gives 20, so the intercept is 20 − 2 ×
            // 10 = 0.
            double x1Actual = xMin + x1Rel * rangeX;
            double y1Actual = yMin + y1Rel * rangeY;
            double intercept = y1Actual - x1Actual * gradient;
            this.CoefficientConstant = Math.Round(intercept, 2);

            // The first flag describes the first point and the second flag the second point; each
            // is true when either coordinate of that point is on or beyond a plot edge (≤ 0 or ≥
            // 1). Limits turn on when at least one point lies strictly inside the plot.
            bool inLimitX = x1Rel <= 0 || x1Rel >= 1 || y1Rel <= 0 || y1Rel >= 1;
            bool inLimitY = x2Rel <= 0 || x2Rel >= 1 || y2Rel <= 0 || y2Rel >= 1;
            bool turnOnLimits = (!inLimitX || !inLimitY);
            this.LimitXAxis = turnOnLimits;
            this.LimitYAxis = turnOnLimits;
            if (turnOnLimits)
            {
                double x2Actual = xMin + x2Rel * rangeX;
                double y2Actual = yMin + y2Rel * rangeY;
                // When both points are inside, the limits span exactly the rectangle between the
                // two points.
                if (!inLimitX && !inLimitY)
                {
                    this.XAxisMin = Math.Round(Math.Min(x1Actual, x2Actual), 2);
                    this.XAxisMax = Math.Round(Math.Max(x1Actual, x2Actual), 2);
                    this.YAxisMin = Math.Round(Math.Min(y1Actual, y2Actual), 2);
                    this.YAxisMax = Math.Round(Math.Max(y1Actual, y2Actual), 2);
                }
                else if (inLimitY)
                {
                    // Here the second point is on or past an edge, so the first point is passed as
                    // the inside one. For example, points (0.2, 0.2) and (1.2, 1.2) take this
                    // branch.
                    this.SetLimitsWhenOnePointIsOutsidePlot(xMax, xMin, x1Actual, x2Actual, yMax, yMin, y1Actual, y2Actual);
                }
                else
                {
                    this.SetLimitsWhenOnePointIsOutsidePlot(xMax, xMin, x2Actual, x1Actual, yMax, yMin, y2Actual, y1Actual);
                }
            }
            else
            {
                // set what is visible
                this.XAxisMin = Math.Round(xMin, 2);
                this.xAxisMax = Math.Round(xMax, 2);
                this.YAxisMin = Math.Round(yMin, 2);
                this.YAxisMax = Math.Round(yMax, 2);
            }
        }

        /// <summary>
        /// Does nothing when the supplied command refuses the selected display's identifier; any
        /// coefficients it produces arrive later through
        /// HandleCurrentSampleSetBestFitLineCalculated.
        /// </summary>
        private void ExecuteAutoCalculateCoefficientsButtonCommand(Window window)
        {
            if (this.getCurrentDataSetBestfitLineCoefficients.CanExecute(this.SelectedDisplay.InstanceIdentifier))
            {
                this.getCurrentDataSetBestfitLineCoefficients.Execute(this.SelectedDisplay.InstanceIdentifier);
            }
        }

        /// <summary>
        /// Restores the snapshot before the subscription is dropped and the window closes; a null
        /// window is tolerated.
        /// </summary>
        private void ExecuteCancelButtonCommand(Window window)
        {
            this.RollbackEdit();
            this.subscribedSignals.Dispose();
            window?.Close();
        }

        private void ExecuteOkButtonCommand(Window window)
        {
            // When validation fails, the error is shown and the dialog stays open with the edits
            // unchanged.
            if (!this.TryValidate(out string message))
            {
                this.dialogProvider.ShowErrorMessageBox(message);
                return;
            }

            // Set before the commit so that the later CheckChangesSaved keeps these edits instead
            // of rolling them back.
            this.changesSaved = true;

            if (this.IsDirty)
            {
                // Written straight to the field, so the new suffix is neither snapshotted nor
                // counted as a dirty change.
                this.formulaSuffix = this.RecalculateLimitsText();
            }

            this.CommitEdit();
            this.subscribedSignals.Dispose();
            window.Close();
        }

        /// <summary>
        /// Searches the list in order and returns the first display set with a matching identifier,
        /// or null when none matches.
        /// </summary>
        private IScatterplotDisplaySet GetDisplaySet(Guid displaySetIdentifier)
        {
            foreach (IScatterplotDisplaySet display in this.DisplaySets)
            {
                if (display.InstanceIdentifier == displaySetIdentifier)
                {
                    return display;
                }
            }
            return null;
        }

        /// <summary>
        /// Returns one polynomial term, or an empty string for a zero coefficient. A leading "+" is
        /// added only for a positive value after an earlier term, and 1 and −1 are shown as a bare
        /// "x" and "-x". For example, 2 with "²" after an earlier term gives "+2x²".
        /// </summary>
        private string GetEquationElement(double value, string superScript, ref bool hasHigherOrderCoefficients)
        {
            if (value == 0)
            {
                return string.Empty;
            }

            string start = value > 0 & hasHigherOrderCoefficients ? "+" : string.Empty;
            string end;            
            if (value == 1)
            {
                end = string.Empty;
            }
            else if (value == -1)
            {
                end = "-";
            }
            else
            {
                end = value.ToString();
            }

            hasHigherOrderCoefficients = true;
            return $"{start}{end}x{superScript}";
        }

        private string GetReferenceFormula()
        {
            if (this.IsReference)
            {
                bool hasHigherOrderCoefficients = false;
                // Terms are built from the highest degree down, and the shared flag records
                // whether any earlier term was written, which decides the signs that follow.
                string equation = this.GetEquationElement(this.Coefficient5thDegree, "⁵", ref hasHigherOrderCoefficients)
                    + this.GetEquationElement(this.Coefficient4thDegree, "⁴", ref hasHigherOrderCoefficients)
                    + this.GetEquationElement(this.Coefficient3rdDegree, "³", ref hasHigherOrderCoefficients)
                    + this.GetEquationElement(this.Coefficient2ndDegree, "²", ref hasHigherOrderCoefficients)
                    + this.GetEquationElement(this.Coefficient1stDegree, string.Empty, ref hasHigherOrderCoefficients);

                string trailing;
                // With no x terms at all, the constant is shown on its own even when it is zero.
                // For example, all coefficients at zero give "y=0", while a first-degree
                // coefficient of 10 and a constant of −3 give "y=10x-3".
                if (!hasHigherOrderCoefficients)
                {
                    trailing = this.CoefficientConstant.ToString();
                }
                else if (this.CoefficientConstant != 0.0)
                {
                    trailing = this.CoefficientConstant > 0 ? $"+{this.CoefficientConstant}" : this.CoefficientConstant.ToString();
                }
                else
                {
                    trailing = String.Empty;
                }

                return $"y={equation}{trailing}";
            }
            else
            {
                return Resources.NotApplicable;
            }
        }

        /// <summary>
        /// Best-fit lines start with the BestFit text; limits are added only when both ShowFormula
        /// and IncludeLimits are on, rounded to DecimalPlaces, which Math.Round requires to be
        /// between 0 and 15. A non-empty result is wrapped as " (...)", so a reference line with x
        /// limited to 0..10 and one decimal place gives " (0 &lt; X &lt; 10)".
        /// </summary>
        private string RecalculateLimitsText()
        {
            StringBuilder formulaSuffix = new StringBuilder();
            if (!this.IsReference)
            {
                formulaSuffix.Append(Resources.BestFit);
            }
            if (this.ShowFormula && this.IncludeLimits)
            {
                if (this.LimitXAxis)
                {
                    // The space separates the BestFit text from the limits, so it is added only
                    // for best-fit lines.
                    if (!this.IsReference)
                    {
                        formulaSuffix.Append(" ");
                    }
                    formulaSuffix.Append(Math.Round(this.XAxisMin, this.DecimalPlaces));
                    formulaSuffix.Append(" < X < ");
                    formulaSuffix.Append(Math.Round(this.XAxisMax, this.DecimalPlaces));

                    // Y limits follow the X limits after a comma only when both axes are limited.
                    if (this.LimitYAxis)
                    {
                        formulaSuffix.Append(", ");
                        formulaSuffix.Append(Math.Round(this.YAxisMin, this.DecimalPlaces));
                        formulaSuffix.Append(" < Y < ");
                        formulaSuffix.Append(Math.Round(this.YAxisMax, this.DecimalPlaces));
                    }
                }
                else if (this.LimitYAxis)
                {
                    if (!this.IsReference)
                    {
                        formulaSuffix.Append(" ");
                    }
                    formulaSuffix.Append(Math.Round(this.YAxisMin, this.DecimalPlaces));
                    formulaSuffix.Append(" < Y < ");
                    formulaSuffix.Append(Math.Round(this.YAxisMax, this.DecimalPlaces));
                }
            }
            if (formulaSuffix.Length > 0)
            {
                formulaSuffix.Insert(0, " (");
                formulaSuffix.Append(")");
 
            }
            return formulaSuffix.ToString();
 
        }

        private void SubscribeToSignals()
        {
            // The subscription is added to the composite so that disposing it on OK or Cancel ends
            // delivery.
            this.subscribedSignals.Add(this.signalBus.Subscribe<CurrentSampleSetBestFitLineCalculated>(this.HandleCurrentSampleSetBestFitLineCalculated));
        }

        /// <summary>
        /// The payload must carry at least six coefficients, from the constant up to the fifth
        /// degree, each rounded to two places. Because they pass through the property setters, they
        /// are snapshotted and mark the dialog dirty, so Cancel can restore the previous
        /// coefficients.
        /// </summary>
        private void HandleCurrentSampleSetBestFitLineCalculated(CurrentSampleSetBestFitLineCalculated payload)
        {
            var coefficients = payload.Coefficients;

            this.CoefficientConstant = Math.Round(coefficients[0], 2);
            this.Coefficient1stDegree = Math.Round(coefficients[1], 2);
            this.Coefficient2ndDegree = Math.Round(coefficients[2], 2);
            this.Coefficient3rdDegree = Math.Round(coefficients[3], 2);
            this.Coefficient4thDegree = Math.Round(coefficients[4], 2);
            this.Coefficient5thDegree = Math.Round(coefficients[5], 2);
        }

        /// <summary>
        /// On each axis the limit runs from the inside point to the plot edge on the side facing
        /// the outside point. For example, an inside x of 3, an outside x of 12 and an xMax of 10
        /// give an x range of 3 to 10; the reverse case runs from xMin to the inside point.
        /// </summary>
        private void SetLimitsWhenOnePointIsOutsidePlot(
            double xMax, double xMin, double insideX, double outsideX, double yMax, double yMin,
            double insideY, double outsideY)
        {
            if (insideX < outsideX)
            {
                this.XAxisMin = Math.Round(insideX, 2);
                this.XAxisMax = Math.Round(xMax, 2);
            }
            else
            {
                this.xAxisMin = Math.Round(xMin, 2);
                this.xAxisMax = Math.Round(insideX, 2);
            }

            if (insideY < outsideY)
            {
                this.YAxisMin = Math.Round(insideY, 2);
                this.YAxisMax = Math.Round(yMax, 2);
            }
            else
            {
                yAxisMin = Math.Round(yMin, 2);
                yAxisMax = Math.Round(insideY, 2);
            }
        }

        /// <summary>
        /// Only enabled axes are checked, and each minimum must be strictly less than its maximum;
        /// x is checked first, so at most one message is returned.
        /// </summary>
        private bool TryValidate(out string message)
        {
            if (this.LimitXAxis && this.XAxisMin >= this.XAxisMax)
            {
                message = Resources.XAxisValidationErrorMessage;
                return false;
            }
            if (this.LimitYAxis && this.YAxisMin >= this.YAxisMax)
            {
                message = Resources.YAxisValidationErrorMessage;
                return false;
            }
            message = null;
            return true;
        }
    }
}
