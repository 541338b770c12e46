/*
 * Presents one dashboard parameter's display settings to bindings as a flat set of
 * change-notifying properties. The constructor takes the parameter model and at once copies every
 * value from it through SyncModel, so each field is filled via its public setter and raises a
 * PropertyChanged notification from ViewModelBase. After construction the view model and the model
 * are independent. Setters only update the local field and notify, and nothing is written back to
 * the parameter. Later changes to the parameter are not picked up, because SyncModel runs only
 * from the constructor.
 */
using ZenteRix.Api.Presentation.ViewModels;
using ZenteRix.Plugins.Dashboard.Viewer.Interfaces.ViewModels;
using ZenteRix.Plugins.Dashboard.Viewer.Interfaces.Models;
using System;

namespace ZenteRix.Plugins.Dashboard.Viewer.ViewModels
{
    internal sealed class DashboardParameterViewModel : ViewModelBase, IDashboardParameterViewModel
    {
        /// <summary>
        /// Source model, read only by SyncModel; the reference is kept but no other member reads or
        /// writes it.
        /// </summary>
        private readonly IDashboardParameter parameter;
        /// <summary>
        /// Backing fields start at default values (0, false, null, Guid.Empty) and are overwritten
        /// by SyncModel before the constructor returns.
        /// </summary>
        private int constIconIndex;
        private int decimalPlaces;
        private bool displayAsDate;
        private bool displayBinary;
        private bool displayHex;
        private string displayName;
        private int downValueIconIndex;
        private int index;
        private string inRangeColor;
        private int inRangeIconIndex;
        private bool isLinkParameter;
        private Guid key;
        private string lookupKey;
        private string maxErrorColor;
        private int maxErrorIconIndex;
        private double maxInRangeValue;
        private string maxWarnColor;
        private int maxWarnIconIndex;
        private double maxWarnValue;
        private string minErrorColor;
        private int minErrorIconIndex;
        private double minInRangeValue;
        private string minWarnColor;
        private int minWarnIconIndex;
        private double minWarnValue;
        private int parameterGreyOutTime;
        private string parameterIdentifier;
        private bool showTooltip;
        private string units;
        private int upValueIconIndex;
        private bool useConversion;
        private double valueMultiplier;
        private double width;

        /// <summary>
        /// A null parameter makes SyncModel throw a NullReferenceException on its first read, so
        /// callers must pass a live model.
        /// </summary>
        public DashboardParameterViewModel(IDashboardParameter parameter)
        {
            this.parameter = parameter;
            // Copying happens inside the constructor, so a newly created view model already
            // mirrors the model when it is handed out.
            SyncModel();
        }

        /// <summary>
        /// Every setter in this class follows one pattern: store the value, then notify with no
        /// equality check. Assigning DecimalPlaces = 2 and then 2 again therefore raises two
        /// PropertyChanged events.
        /// </summary>
        public int ConstIconIndex
        {
            get => constIconIndex;
            set
            {
                constIconIndex = value;
                NotifyPropertyChanged(nameof(ConstIconIndex));
            }
        }

        public int DecimalPlaces
        {
            get => decimalPlaces;
            set
            {
                decimalPlaces = value;
                NotifyPropertyChanged(nameof(DecimalPlaces));
            }
        }

        public bool DisplayAsDate
        {
            get => displayAsDate;
            set
            {
                displayAsDate = value;
                NotifyPropertyChanged(nameof(DisplayAsDate));
            }
        }

        public bool DisplayBinary
        {
            get => displayBinary;
            set
            {
                displayBinary = value;
                NotifyPropertyChanged(nameof(DisplayBinary));
            }
        }

        public bool DisplayHex
        {
            get => displayHex;
            set
            {
                displayHex = value;
                NotifyPropertyChanged(nameof(DisplayHex));
            }
        }

        /// <summary>
        /// Strings such as DisplayName, Units and the color properties are stored exactly as given;
        /// null or empty values pass through without validation or parsing.
        /// </summary>
        public string DisplayName
        {
            get => displayName;
            set
            {
                displayName = value;
                NotifyPropertyChanged(nameof(DisplayName));
            }
        }

        public int DownValueIconIndex
        {
            get => downValueIconIndex;
            set
            {
                downValueIconIndex = value;
                NotifyPropertyChanged(nameof(DownValueIconIndex));
            }
        }

        public int Index
        {
            get => index;
            set
            {
                index = value;
                NotifyPropertyChanged(nameof(Index));
            }
        }

        public string InRangeColor
        {
            get => inRangeColor;
            set
            {
                inRangeColor = value;
                NotifyPropertyChanged(nameof(InRangeColor));
            }
        }

        public int InRangeIconIndex
        {
            get => inRangeIconIndex;
            set
            {
                inRangeIconIndex = value;
                NotifyPropertyChanged(nameof(InRangeIconIndex));
            }
        }

        /// <summary>
        /// IsLinkParameter is only a copied flag here; nothing in this class treats link parameters
        /// differently.
        /// </summary>
        public bool IsLinkParameter
        {
            get => isLinkParameter;
            set
            {
                isLinkParameter = value;
                NotifyPropertyChanged(nameof(IsLinkParameter));
            }
        }

        /// <summary>
        /// Key is copied from the model as is; nothing here checks that keys are unique among
        /// parameters.
        /// </summary>
        public Guid Key
        {
            get => key;
            set
            {
                key = value;
                NotifyPropertyChanged(nameof(Key));
            }
        }

        public string LookupKey
        {
            get => lookupKey;
            set
            {
                lookupKey = value;
                NotifyPropertyChanged(nameof(LookupKey));
            }
        }

        public string MaxErrorColor
        {
            get => maxErrorColor;
            set
            {
                maxErrorColor = value;
                NotifyPropertyChanged(nameof(MaxErrorColor));
            }
        }

        public int MaxErrorIconIndex
        {
            get => maxErrorIconIndex;
            set
            {
                maxErrorIconIndex = value;
                NotifyPropertyChanged(nameof(MaxErrorIconIndex));
            }
        }

        /// <summary>
        /// The min and max range and warning values are independent doubles. No setter checks that
        /// a minimum lies below its maximum, or that the warning limits enclose the in-range
        /// limits.
        /// </summary>
        public double MaxInRangeValue
        {
            get => maxInRangeValue;
            set
            {
                maxInRangeValue = value;
                NotifyPropertyChanged(nameof(MaxInRangeValue));
            }
        }

        public string MaxWarnColor
        {
            get => maxWarnColor;
            set
            {
                maxWarnColor = value;
                NotifyPropertyChanged(nameof(MaxWarnColor));
            }
        }

        public int MaxWarnIconIndex
        {
            get => maxWarnIconIndex;
            set
            {
                maxWarnIconIndex = value;
                NotifyPropertyChanged(nameof(MaxWarnIconIndex));
            }
        }

        public double MaxWarnValue
        {
            get => maxWarnValue;
            set
            {
                maxWarnValue = value;
                NotifyPropertyChanged(nameof(MaxWarnValue));
            }
        }

        public string MinErrorColor
        {
            get => minErrorColor;
            set
            {
                minErrorColor = value;
                NotifyPropertyChanged(nameof(MinErrorColor));
            }
        }

        public int MinErrorIconIndex
        {
            get => minErrorIconIndex;
            set
            {
                minErrorIconIndex = value;
                NotifyPropertyChanged(nameof(MinErrorIconIndex));
            }
        }

        public double MinInRangeValue
        {
            get => minInRangeValue;
            set
            {
                minInRangeValue = value;
                NotifyPropertyChanged(nameof(MinInRangeValue));
            }
        }

        public string MinWarnColor
        {
            get => minWarnColor;
            set
            {
                minWarnColor = value;
                NotifyPropertyChanged(nameof(MinWarnColor));
            }
        }

        public int MinWarnIconIndex
        {
            get => minWarnIconIndex;
            set
            {
                minWarnIconIndex = value;
                NotifyPropertyChanged(nameof(MinWarnIconIndex));
            }
        }

        public double MinWarnValue
        {
            get => minWarnValue;
            set
            {
                minWarnValue = value;
                NotifyPropertyChanged(nameof(MinWarnValue));
            }
        }

        /// <summary>
        /// ParameterGreyOutTime is a plain int with no range check, so zero or negative values are
        /// accepted as given.
        /// </summary>
        public int ParameterGreyOutTime
        {
            get => parameterGreyOutTime;
            set
            {
                parameterGreyOutTime = value;
                NotifyPropertyChanged(nameof(ParameterGreyOutTime));
            }
        }

        /// <summary>
        /// This is the one property whose model source has a different name: SyncModel fills it
        /// from parameter.Identifier.
        /// </summary>
        public string ParameterIdentifier
        {
            get => parameterIdentifier;
            set
            {
                parameterIdentifier = value;
                NotifyPropertyChanged(nameof(ParameterIdentifier));
            }
        }

        public bool ShowTooltip
        {
            get => showTooltip;
            set
            {
                showTooltip = value;
                NotifyPropertyChanged(nameof(ShowTooltip));
            }
        }

        public string Units
        {
            get => units;
            set
            {
                units = value;
                NotifyPropertyChanged(nameof(Units));
            }
        }

        public int UpValueIconIndex
        {
            get => upValueIconIndex;
            set
            {
                upValueIconIndex = value;
                NotifyPropertyChanged(nameof(UpValueIconIndex));
            }
        }

        public bool UseConversion
        {
            get => useConversion;
            set
            {
                useConversion = value;
                NotifyPropertyChanged(nameof(UseConversion));
            }
        }

        /// <summary>
        /// ValueMultiplier accepts any double, including zero or NaN; this class never applies the
        /// factor itself.
        /// </summary>
        public double ValueMultiplier
        {
            get => valueMultiplier;
            set
            {
                valueMultiplier = value;
                NotifyPropertyChanged(nameof(ValueMultiplier));
            }
        }

        /// <summary>
        /// Width is copied from the model as a double and, like the other properties, has no lower
        /// bound.
        /// </summary>
        public double Width
        {
            get => width;
            set
            {
                width = value;
                NotifyPropertyChanged(nameof(Width));
            }
        }

        /// <summary>
        /// Copies each model value into the matching property, so one call raises one
        /// PropertyChanged per property, 33 in all.
        /// </summary>
        private void SyncModel()
        {
            ConstIconIndex = parameter.ConstIconIndex;
            DecimalPlaces = parameter.DecimalPlaces;
            DisplayAsDate = parameter.DisplayAsDate;
            DisplayBinary = parameter.DisplayBinary;
            DisplayHex = parameter.DisplayHex;
            DisplayName = parameter.DisplayName;
            DownValueIconIndex = parameter.DownValueIconIndex;
            Index = parameter.Index;
            InRangeColor = parameter.InRangeColor;
            InRangeIconIndex = parameter.InRangeIconIndex;
            IsLinkParameter = parameter.IsLinkParameter;
            Key = parameter.Key;
            LookupKey = parameter.LookupKey;
            MaxErrorColor = parameter.MaxErrorColor;
            MaxErrorIconIndex = parameter.MaxErrorIconIndex;
            MaxInRangeValue = parameter.MaxInRangeValue;
            MaxWarnColor = parameter.MaxWarnColor;
            MaxWarnIconIndex = parameter.MaxWarnIconIndex;
            MaxWarnValue = parameter.MaxWarnValue;
            MinErrorColor = parameter.MinErrorColor;
            MinErrorIconIndex = parameter.MinErrorIconIndex;
            MinInRangeValue = parameter.MinInRangeValue;
            MinWarnColor = parameter.MinWarnColor;
            MinWarnIconIndex = parameter.MinWarnIconIndex;
            MinWarnValue = parameter.MinWarnValue;
            ParameterGreyOutTime = parameter.ParameterGreyOutTime;
            // Identifier on the model maps to ParameterIdentifier here, so renaming either side
            // means updating this line.
            ParameterIdentifier = parameter.Identifier;
            Units = parameter.Units;
            UpValueIconIndex = parameter.UpValueIconIndex;
            UseConversion = parameter.UseConversion;
            Width = parameter.Width;
            // ShowTooltip and ValueMultiplier are assigned after Width, out of the alphabetical
            // order used above. The order has no effect, because each setter touches only its own
            // field.
            ShowTooltip = parameter.ShowTooltip;
            ValueMultiplier = parameter.ValueMultiplier;
        }
    }
}
