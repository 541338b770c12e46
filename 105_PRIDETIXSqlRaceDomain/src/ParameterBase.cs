/*
 * Holds the metadata shared by all parameter kinds: identity, description, value and warning
 * limits, offset, bit masks and shift, byte order, formatting, unit and group membership. Most
 * settable properties compare the new value with the current one and raise PropertyChanged only on
 * a real change, while Available raises its own AvailabilityChanged event. Identifier, Name and
 * Description are stored as given and passed through an optional decryption function each time
 * they are read. PerformOneTimeDecryptionUsing can instead rewrite the stored values. Only the
 * full constructor without a decryption function validates its arguments.
 */
namespace PRIDETIX.SqlRace.Domain
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using System.Runtime.CompilerServices;
    using PRIDETIX.SqlRace.Domain.Extensions;
    using PRIDETIX.SqlRace.Domain.Interfaces;
    using PRIDETIX.SqlRace.Enumerators;

    public abstract class ParameterBase : IParameter, INotifyPropertyChanged
    {
        /// <summary>
        /// Null when built by the two-argument constructor, so the three string getters then return
        /// stored values unchanged. The full constructor sets an identity function, and the
        /// remaining constructor uses whatever function it is given.
        /// </summary>
        private readonly Func<string, string>? decryptionFunc;

        private bool available;

        private short bitShift;

        private ByteOrderType byteOrder;

        private string conversionFunctionName;

        private uint dataBitMask;

        private uint errorBitmask;

        private string formatOverride;

        private double maximumValue;

        private double minimumValue;

        private double offsetValue;

        private string parameterDescription;

        // Maintained by property Identifier
        private string parameterIdentifier;

        // Maintained by property Name
        private string parameterName;

        private string unit;

        private double warningMaximumValue;

        private double warningMinimumValue;

        /// <summary>
        /// Sets only identity and availability; the other string properties and GroupIdentifiers
        /// stay null.
        /// </summary>
        protected ParameterBase(string identifier, string name)
        {
            this.Identifier = identifier;
            this.Name = name;
            this.Available = true;
        }

        protected ParameterBase(string identifier, string name, string description, double maximumValue, double minimumValue, double warningMaximumValue, double warningMinimumValue, double offsetValue, string conversionFunctionName, uint dataBitMask, uint errorBitmask, string applicationName, List<string> groupIdentifiers)
        {
            // An identity function, so reads return the stored text unchanged even though the
            // getters take their decryption branch.
            this.decryptionFunc = s => s;

            // This will throw an exception if the name is too long
            ValidationHelper.ValidateArgumentLength(name, nameof(name), 150);
            // The identifier has the same 150-character limit as the name.
            ValidationHelper.ValidateArgumentLength(identifier, nameof(identifier), 150);

            // This will throw an exception if the conversion name is null or empty
            if (string.IsNullOrEmpty(conversionFunctionName))
            {
                throw new ArgumentNullException(nameof(conversionFunctionName));
            }

            this.ConversionFunctionName = conversionFunctionName;

            // Values go through the setters, so PropertyChanged fires for changed values, but
            // nothing can have subscribed yet during construction.
            this.Identifier = identifier;
            this.Description = description;
            this.MaximumValue = maximumValue;
            this.MinimumValue = minimumValue;
            this.Name = name;
            this.ErrorBitmask = errorBitmask;
            this.DataBitMask = dataBitMask;
            this.WarningMaximumValue = warningMaximumValue;
            this.WarningMinimumValue = warningMinimumValue;
            this.OffsetValue = offsetValue;
            this.Rda = false;
            this.ApplicationName = applicationName;
            // The list is assigned by reference, not copied, so the caller and this instance share
            // it; MergeGroupIds and CheckParameterGroupIdentifiers work on that same list.
            this.GroupIdentifiers = groupIdentifiers;
            this.ByteOrder = ByteOrderType.BigEndian;
            this.BitShift = 0;
            this.FormatOverride = string.Empty;
            this.Unit = string.Empty;
            // The field starts false, so this assignment counts as a change and raises
            // AvailabilityChanged, which has no subscribers yet.
            this.Available = true;
        }

        /// <summary>
        /// Skips the length and conversion-name checks of the other full constructor. The supplied
        /// function is applied on every read of Identifier, Name and Description.
        /// </summary>
        protected ParameterBase(Func<string, string> decryptionFunc, string identifier, string name, string description, double maximumValue, double minimumValue, double warningMaximumValue, double warningMinimumValue, double offsetValue, string conversionFunctionName, uint dataBitMask, uint errorBitmask, string applicationName, List<string> groupIdentifiers)
        {
            this.decryptionFunc = decryptionFunc;

            this.ConversionFunctionName = conversionFunctionName;

            this.Identifier = identifier;
            this.Description = description;
            this.MaximumValue = maximumValue;
            this.MinimumValue = minimumValue;
            this.Name = name;
            this.ErrorBitmask = errorBitmask;
            this.DataBitMask = dataBitMask;
            this.WarningMaximumValue = warningMaximumValue;
            this.WarningMinimumValue = warningMinimumValue;
            this.OffsetValue = offsetValue;
            this.Rda = false;
            this.ApplicationName = applicationName;
            this.GroupIdentifiers = groupIdentifiers;
            this.ByteOrder = ByteOrderType.BigEndian;
            this.BitShift = 0;
            this.FormatOverride = string.Empty;
            this.Unit = string.Empty;
            this.Available = true;
        }

        public string ApplicationName { get; set; }

        public bool Available
        {
            get => this.available;

            // The setter is internal, and the event fires only when the value actually flips,
            // carrying the new value.
            internal set
            {
                if (this.available == value)
                {
                    return;
                }

                this.available = value;
                this.AvailabilityChanged?.Invoke(this, new AvailabilityChangedEventArgs(this.available));
            }
        }

        public short BitShift 
        { 
            get => this.bitShift;
            set
            {
                // Skipping equal values keeps PropertyChanged from firing for assignments that
                // change nothing; the other notifying setters follow the same pattern.
                if (this.BitShift == value)
                {
                    return;
                }

                this.bitShift = value;
                // CallerMemberName fills in the property name, so listeners receive "BitShift"
                // here.
                this.NotifyPropertyChanged();
            }
        }

        public abstract event EventHandler? UnderlyingDataSourceChanged;

        public ByteOrderType ByteOrder
        {
            get => this.byteOrder;
            set
            {
                if (this.ByteOrder == value)
                {
                    return;
                }

                this.byteOrder = value;
                this.NotifyPropertyChanged();
            }
        }

        /// <summary>
        /// A derived type that supports Recalculate overrides this to true; the base Recalculate
        /// throws.
        /// </summary>
        public virtual bool CanRecalculate => false;

        public string ConversionFunctionName
        {
            get => this.conversionFunctionName;
            set
            {
                if (this.ConversionFunctionName == value)
                {
                    return;
                }

                this.conversionFunctionName = value;
                this.NotifyPropertyChanged();
            }
        }

        public uint DataBitMask
        {
            get => this.dataBitMask;
            set
            {
                if (this.DataBitMask == value)
                {
                    return;
                }

                this.dataBitMask = value;
                this.NotifyPropertyChanged();
            }
        }

        public string Description
        {
            // Runs the decryption function on each read, so the getter can return different text
            // from what the setter stored.
            get => this.decryptionFunc == null ? this.parameterDescription : this.decryptionFunc(this.parameterDescription);
            // Unlike most setters here, this one neither compares values nor raises
            // PropertyChanged.
            set => this.parameterDescription = value;
        }

        public uint ErrorBitmask
        {
            get => this.errorBitmask;
            set
            {
                if (this.ErrorBitmask == value)
                {
                    return;
                }

                this.errorBitmask = value;
                this.NotifyPropertyChanged();
            }
        }

        public string FormatOverride
        {
            get => this.formatOverride;
            set
            {
                if (this.FormatOverride == value)
                {
                    return;
                }

                this.formatOverride = value;
                this.NotifyPropertyChanged();
            }
        }

        /// <summary>
        /// Plain auto-property without change notification; it is null when the two-argument
        /// constructor is used.
        /// </summary>
        public List<string> GroupIdentifiers { get; set; }

        public string Identifier
        {
            get => this.decryptionFunc == null ? this.parameterIdentifier : this.decryptionFunc(this.parameterIdentifier);

            // Private, so after construction only PerformOneTimeDecryptionUsing changes the stored
            // identifier.
            private set => this.parameterIdentifier = value;
        }

        public double MaximumValue
        {
            get => this.maximumValue;
            set
            {
                // IsExactly decides equality for doubles here and in the other limit and offset
                // setters.
                if (this.MaximumValue.IsExactly(value))
                {
                    return;
                }

                this.maximumValue = value;
                this.NotifyPropertyChanged();
            }
        }

        public double MinimumValue
        {
            get => this.minimumValue;
            set
            {
                if (this.MinimumValue.IsExactly(value))
                {
                    return;
                }

                this.minimumValue = value;
                this.NotifyPropertyChanged();
            }
        }

        public string Name
        {
            get => this.decryptionFunc == null ? this.parameterName : this.decryptionFunc(this.parameterName);

            private set => this.parameterName = value;
        }

        public double OffsetValue
        {
            get => this.offsetValue;
            set
            {
                if (this.OffsetValue.IsExactly(value))
                {
                    return;
                }

                this.offsetValue = value;
                this.NotifyPropertyChanged();
            }
        }

        internal bool Rda { get; set; }

        /// <summary>
        /// Restricted data access flag under the name the configuration code uses.
        /// </summary>
        internal bool RDA { get => Rda; set => Rda = value; }

        /// <summary>
        /// Database id of the parameter and of the session it was stored for.
        /// </summary>
        public int Id { get; set; }

        public int SessionId { get; set; }

        public virtual bool ShowInBrowser => true;

        public string Unit
        {
            get => this.unit;
            set
            {
                if (this.Unit == value)
                {
                    return;
                }

                this.unit = value;
                this.NotifyPropertyChanged();
            }
        }

#pragma warning disable CS0612
        /// <summary>
        /// CS0612 is the warning for using an obsolete member that has no message; it is suppressed
        /// only around this declaration.
        /// </summary>
        public ParameterUsageType UserType { get; set; }
#pragma warning restore CS0612

        public double WarningMaximumValue
        {
            get => this.warningMaximumValue;
            set
            {
                if (this.WarningMaximumValue.IsExactly(value))
                {
                    return;
                }

                this.warningMaximumValue = value;
                this.NotifyPropertyChanged();
            }
        }

        public double WarningMinimumValue
        {
            get => this.warningMinimumValue;
            set
            {
                if (this.WarningMinimumValue.IsExactly(value))
                {
                    return;
                }

                this.warningMinimumValue = value;
                this.NotifyPropertyChanged();
            }
        }

        public event EventHandler<AvailabilityChangedEventArgs>? AvailabilityChanged;

        public event PropertyChangedEventHandler? PropertyChanged;

        public abstract ParameterType ParameterType { get; }

        public virtual void Recalculate()
        {
            // Callers should check CanRecalculate first; this base version throws on every call.
            throw new NotSupportedException();
        }

        public override string ToString()
        {
            // Built from the getters, so Identifier, Name and Description appear as they are
            // returned after decryption.
            return $"Identifier: {this.Identifier}, Name: {this.Name}, Description: {this.Description}, Conversion name: {this.ConversionFunctionName}, RDA {this.Rda}, Application: {this.ApplicationName}";
        }

        protected virtual void NotifyPropertyChanged([CallerMemberName] string? propertyName = null)
        {
            // Invokes subscribers synchronously on the calling thread; nothing happens when there
            // are none.
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Throws ArgumentException naming the parameter when any group identifier is null or
        /// empty, and otherwise when any value occurs more than once. GroupIdentifiers itself must
        /// not be null.
        /// </summary>
        internal void CheckParameterGroupIdentifiers()
        {
            var nulllGroupIds = this.GroupIdentifiers.Where(id => string.IsNullOrEmpty(id)).ToList();
            if (nulllGroupIds.Count > 0)
            {
                throw new ArgumentException("Parameter " + this.Identifier + " is invalid: parameter group identifiers must not be null or empty.");
            }

            // Groups equal identifiers and fails when any group holds more than one entry, so A,
            // B, A yields group A with two entries and throws.
            if (this.GroupIdentifiers.GroupBy(i => i).Where(g => g.CountIsGreaterThan(1)).Select(g => g.Key).Count() > 0)
            {
                throw new ArgumentException("Parameter " + this.Identifier + " is invalid: cannot add duplicate parameterGroupIdentifiers to a parameter.");
            }
        }

        /// <summary>
        /// Each value is read through its getter, so any stored decryption function is applied
        /// first. The result is then passed through the given function and stored back, and later
        /// reads still apply the stored function on top. The values are rewritten in the order
        /// Identifier, Description, Name, so an exception from the function leaves the earlier ones
        /// already changed.
        /// </summary>
        internal void PerformOneTimeDecryptionUsing(Func<string, string> oneTimeDecryptionFunc)
        {
            this.Identifier = oneTimeDecryptionFunc(this.Identifier);
            this.Description = oneTimeDecryptionFunc(this.Description);
            this.Name = oneTimeDecryptionFunc(this.Name);
        }
    }
}
