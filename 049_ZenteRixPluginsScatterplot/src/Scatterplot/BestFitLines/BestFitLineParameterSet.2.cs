using System;
using ZenteRix.Api.Core.Attributes;
using ZenteRix.Api.Presentation.Commands;
using ZenteRix.Plugins.Scatterplot.Extensions;
using ZenteRix.Plugins.Scatterplot.Interfaces;
using ZenteRix.Plugins.Scatterplot.Scatterplot.ColorBar;

namespace ZenteRix.Plugins.Scatterplot.Scatterplot.BestFitLines
{
    /// <summary>
    /// Provides best fit data that should be associated with a scatterplot viewport.
    /// </summary>
    [Serializable]
    public class BestFitLineParameterSet : IBestFitLineParameterSet
    {
        #region Constructors

        public BestFitLineParameterSet()
        {
            // Invokes the coefficient action, when one is set, and overwrites
            // ReferenceCoefficients only when it returns a non-null array.
            GetDataSetBestfitLineCoefficientsCommand = new DelegateCommand<Guid>(data =>
            {
                if (GetDataSetBestfitLineCoefficientsAction != null)
                {
                    double[] result = GetDataSetBestfitLineCoefficientsAction?.Invoke(data);
                    if (result != null)
                    {
                        ReferenceCoefficients = result;
                    }
                }
            });
        }
        #endregion

        #region IBestFitLineParameterSet implementation

        [AtlasSetting]
        public ColorDetails ColorDetail { get; set; }

        [AtlasSetting]
        public int DecimalPlaces { get; set; }
        
        public Guid DisplaySetIdentifier { get; set; } = default;

        [AtlasSetting]
        public int DisplaySetIndex { get; set; } = -1;
        
        public DelegateCommand<Guid> GetDataSetBestfitLineCoefficientsCommand { get; set; }

        public Func<Guid, double[]> GetDataSetBestfitLineCoefficientsAction { get; set; }

        [AtlasSetting(SerializationMode = SerializationMode.InVendorSpecificElement)]
        public bool ForceOrder { get; set; } = false;

        [AtlasSetting(SerializationMode = SerializationMode.InVendorSpecificElement)]
        public string FormulaSuffix { get; set; } = default;

        [AtlasSetting]
        public Guid InstanceIdentifier { get; set; } = default;

        [AtlasSetting(SerializationMode = SerializationMode.InVendorSpecificElement)]
        public bool IsLocked { get; set; } = default;
        
        [AtlasSetting(SerializationMode = SerializationMode.InVendorSpecificElement)]
        public bool IsReference { get; set; } = default;

        [AtlasSetting(SerializationMode = SerializationMode.InVendorSpecificElement)]
        public bool LimitXAxis { get; set; } = false;

        [AtlasSetting(SerializationMode = SerializationMode.InVendorSpecificElement)]
        public bool LimitYAxis { get; set; } = false;

        /// <summary>
        /// With coefficients present the order is the polynomial degree implied by them, e.g. 3
        /// coefficients give 2; an empty array gives 0 and a null array falls back to Order.
        /// </summary>
        public int MaxOrder
        {
            get
            {
                if (ReferenceCoefficients is null)
                {
                    return Order;
                }
                return ReferenceCoefficients.Length != 0 ? ReferenceCoefficients.Length - 1 : 0;
            }
        }

        [AtlasSetting(SerializationMode = SerializationMode.InVendorSpecificElement)]
        public int Order { get; set; } = 1;

        [AtlasSetting(SerializationMode = SerializationMode.InVendorSpecificElement)]
        public double[] ReferenceCoefficients { get; set; } = Array.Empty<double>();

        [AtlasSetting(SerializationMode = SerializationMode.InVendorSpecificElement, DefaultValue = false)]
        public bool ShowFormula { get; set; } = false;

        [AtlasSetting(SerializationMode = SerializationMode.InVendorSpecificElement)]
        public bool ShowLimitsInFormula { get; set; } = false;

        [AtlasSetting]
        public double XAxisMax { get; set; } = 1;

        [AtlasSetting]
        public double XAxisMin { get; set; } = 0;

        [AtlasSetting]
        public string XParameterName { get; set; } = default;

        [AtlasSetting]
        public double YAxisMax { get; set; } = 1;

        [AtlasSetting]
        public double YAxisMin { get; set; } = 0;

        [AtlasSetting]
        public string YParameterName { get; set; } = default;
        #endregion

        #region Public methods

        /// <summary>
        /// Copies every setting to a new instance, but not
        /// GetDataSetBestfitLineCoefficientsCommand; the clone creates its own command in its
        /// constructor, bound to the clone.
        /// </summary>
        public object Clone()
        {
            return new BestFitLineParameterSet()
            {
                ColorDetail = ColorDetail,
                ReferenceCoefficients = ReferenceCoefficients?.ToArray(MaxOrder) ?? Array.Empty<double>(),
                DecimalPlaces = DecimalPlaces,
                DisplaySetIdentifier = DisplaySetIdentifier,
                DisplaySetIndex = DisplaySetIndex,
                ForceOrder = ForceOrder,
                FormulaSuffix = FormulaSuffix,
                InstanceIdentifier = InstanceIdentifier,
                IsLocked = IsLocked,
                IsReference = IsReference,
                LimitXAxis = LimitXAxis,
                LimitYAxis = LimitYAxis,
                Order = Order,
                ShowFormula = ShowFormula,
                ShowLimitsInFormula = ShowLimitsInFormula,
                XAxisMax = XAxisMax,
                XAxisMin = XAxisMin,
                XParameterName = XParameterName,
                YAxisMax = YAxisMax,
                YAxisMin = YAxisMin,
                YParameterName = YParameterName,
                GetDataSetBestfitLineCoefficientsAction = GetDataSetBestfitLineCoefficientsAction
            };
        }

        /// <summary>
        /// Swaps only the two names; the limits and coefficients are left unchanged.
        /// </summary>
        public void OnSwitchAxisParameters()
        {
            (YParameterName, XParameterName) = (XParameterName, YParameterName);
        }
        #endregion
    }
}
