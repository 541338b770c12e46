using System;
using System.Linq;
using ZenteRix.Plugins.Scatterplot.Scatterplot.ColorBar;
using ZenteRix.Plugins.Scatterplot.Interfaces;
using ZenteRix.Plugins.Scatterplot.Interfaces.Scatterplot;

namespace ZenteRix.Plugins.Scatterplot.Scatterplot.BestFitLines
{
    [Serializable]
    public partial class BestFitLineParameterSet : IBestFitLineParameterSet, ICloneable
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="BestFitLineParameterSet" /> class.
        /// </summary>
        public BestFitLineParameterSet()
        {
            // This is sized for orders 0 through MaxOrder, so it holds six coefficients.
            ReferenceCoefficients = new double[MaxOrder + 1];
        }
        
        /// <summary>
        /// Initializes a new instance of the <see cref="BestFitLineParameterSet"/> class.
        /// </summary>
        /// <param name="displaySet">display set</param>
        public BestFitLineParameterSet(IScatterplotDisplaySet displaySet)
        {
            // This requires at least two parameter controllers. The first becomes the X axis and
            // the second the Y axis.
            var parameter1 = displaySet.ParameterControllers[0];
            var parameter2 = displaySet.ParameterControllers[1];
            this.DisplaySetIdentifier = displaySet.InstanceIdentifier;
            this.DisplaySetIndex = displaySet.DisplayIndex;
            this.XParameterName = parameter1.DisplayName;
            this.YParameterName = parameter2.DisplayName;
            this.InstanceIdentifier = Guid.NewGuid();
            // The line starts with its display set's colour, and the axis limits are taken from
            // the parameters' display ranges but stay inactive until LimitXAxis or LimitYAxis is
            // set.
            this.ColorDetail = new ColorDetails(displaySet.Color, true);
            this.IsReference = false;
            this.ForceOrder = false;
            this.Order = 1;
            this.LimitXAxis = false;
            this.XAxisMin = parameter1.DisplayMinimum;
            this.XAxisMax = parameter1.DisplayMaximum;
            this.LimitYAxis = false;
            this.YAxisMin = parameter2.DisplayMinimum;
            this.YAxisMax = parameter2.DisplayMaximum;
            this.ShowFormula = true;
            this.ShowLimitsInFormula = true;
            this.DecimalPlaces = 2;
            this.ReferenceCoefficients = new double[MaxOrder + 1];
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the color detail.
        /// </summary>
        /// <value>
        /// The color detail.
        /// </value>
        public ColorDetails ColorDetail { get; set; }

        /// <summary>
        /// Gets or sets the decimal places used by both formula and graph points.
        /// </summary>
        /// <value>
        /// The decimal places.
        /// </value>
        public int DecimalPlaces { get; set; }

        /// <summary>
        /// Gets or sets the display set identifier.
        /// </summary>
        /// <value>
        /// The display set identifier.
        /// </value>
        public Guid DisplaySetIdentifier { get; set; }

        /// <summary>
        /// Display set index of the displayset associated with the parset.
        /// </summary>
        public int DisplaySetIndex { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [force order].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [force order]; otherwise, <c>false</c>.
        /// </value>
        public bool ForceOrder { get; set; }

        /// <summary>
        /// Gets or sets the formula suffix. Collection of strings to be displayed after the formula.
        /// </summary>
        /// <value>
        /// The formula suffix.
        /// </value>
        public string FormulaSuffix { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is locked.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is locked; otherwise, <c>false</c>.
        /// </value>
        public bool IsLocked { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is reference.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is reference; otherwise, <c>false</c>.
        /// </value>
        public bool IsReference { get; set; }

        /// <summary>
        /// Gets or sets the identifier of this parameter set.
        /// </summary>
        public Guid InstanceIdentifier { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [limit x axis].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [limit x axis]; otherwise, <c>false</c>.
        /// </value>
        public bool LimitXAxis { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [limit y axis].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [limit y axis]; otherwise, <c>false</c>.
        /// </value>
        public bool LimitYAxis { get; set; }

        public int MaxOrder { get { return 5; } }

        /// <summary>
        /// Gets or sets the order.
        /// </summary>
        /// <value>
        /// The order.
        /// </value>
        public int Order { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [show formula].
        /// </summary>
        /// <value>
        /// <c>true</c> if [show formula]; otherwise, <c>false</c>.
        /// </value>
        public bool ShowFormula { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [show limits in formula].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [show limits in formula]; otherwise, <c>false</c>.
        /// </value>
        public bool ShowLimitsInFormula { get; set; }

        /// <summary>
        /// Gets or sets the x axis maximum.
        /// </summary>
        /// <value>
        /// The x axis maximum.
        /// </value>
        public double XAxisMax { get; set; }

        /// <summary>
        /// Gets or sets the x axis minimum.
        /// </summary>
        /// <value>
        /// The x axis minimum.
        /// </value>
        public double XAxisMin { get; set; }

        /// <summary>
        /// Gets or sets the name of the x parameter.
        /// </summary>
        /// <value>
        /// The name of the x parameter.
        /// </value>
        public string XParameterName { get; set; }

        /// <summary>
        /// Gets or sets the y axis maximum.
        /// </summary>
        /// <value>
        /// The y axis maximum.
        /// </value>
        public double YAxisMax { get; set; }

        /// <summary>
        /// Gets or sets the y axis minimum.
        /// </summary>
        /// <value>
        /// The y axis minimum.
        /// </value>
        public double YAxisMin { get; set; }

        /// <summary>
        /// Gets or sets the name of the y parameter.
        /// </summary>
        /// <value>
        /// The name of the y parameter.
        /// </value>
        public string YParameterName { get; set; }

        #endregion

        #region Methods

        public object Clone()
        {
            // The clone copies the InstanceIdentifier, so it refers to the same parameter set.
            // ReferenceCoefficients and ColorDetail are shared by reference, not copied. IsLocked
            // is not copied, so the clone starts unlocked.
            return new BestFitLineParameterSet
            {
                InstanceIdentifier = this.InstanceIdentifier,
                DisplaySetIdentifier = this.DisplaySetIdentifier,
                DisplaySetIndex = this.DisplaySetIndex,
                XParameterName = this.XParameterName,
                YParameterName = this.YParameterName,
                ColorDetail = this.ColorDetail,
                IsReference = this.IsReference,
                ForceOrder = this.ForceOrder,
                Order = this.Order,
                DecimalPlaces = this.DecimalPlaces,
                LimitXAxis = this.LimitXAxis,
                XAxisMin = this.XAxisMin,
                XAxisMax = this.XAxisMax,
                LimitYAxis = this.LimitYAxis,
                YAxisMin = this.YAxisMin,
                YAxisMax = this.YAxisMax,
                ReferenceCoefficients = this.ReferenceCoefficients,
                ShowFormula = this.ShowFormula,
                ShowLimitsInFormula = this.ShowLimitsInFormula,
                FormulaSuffix = this.FormulaSuffix,
            };
        }

        /// <summary>
        /// Only the names are swapped. The axis limits and their Limit flags stay with X and Y as
        /// they were.
        /// </summary>
        public void OnSwitchAxisParameters()
        {
            string current = this.XParameterName;
            XParameterName = this.YParameterName;
            YParameterName = current;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the reference coefficients.
        /// </summary>
        /// <value>
        /// The reference coefficients.
        /// </value>
        public double[] ReferenceCoefficients { get; set; }

        #endregion
    }
}
