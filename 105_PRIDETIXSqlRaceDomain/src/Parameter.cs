/*
 * Builds ground-station parameters on top of ChannelBasedParameter and derives copies of existing
 * ones. The many constructors are overloads that fill in defaults and funnel into two validating
 * constructors. The defaults are no group identifiers, no channels, a single channel wrapped in a
 * list, or an empty application name. The validating constructors pass everything to the base,
 * then set the format override and, in the longer one, the unit. Overloads taking a channel key
 * build with an empty channel list and store the key afterwards. The internal copy methods all end
 * in the four-argument CreateCopy, which rebuilds a parameter from this one's values with new
 * channel and group ids.
 */
namespace PRIDETIX.SqlRace.Domain
{
    using System.Collections.Generic;
    using System.Linq;
    using PRIDETIX.SqlRace.Domain.Interfaces;
    using PRIDETIX.SqlRace.Enumerators;

    public class Parameter : ChannelBasedParameter
    {
        /// <summary>
        /// Stores a channel key instead of channel ids: the chained call gets an empty channel
        /// list, and the key is assigned once that call has finished.
        /// </summary>
        [System.Obsolete]
        public Parameter(string identifier, string name, string description, double maximumValue, double minimumValue, double warningMaximumValue, double warningMinimumValue, double offsetValue, uint dataBitMask, uint errorBitMask, string conversionFunctionName, List<string> parameterGroupIdentifiers, string parameterChannelKey, string applicationName)
            : this(identifier, name, description, maximumValue, minimumValue, warningMaximumValue, warningMinimumValue, offsetValue, dataBitMask, errorBitMask, conversionFunctionName, parameterGroupIdentifiers, new List<uint>(), applicationName)
        {
            this.ParameterChannelKey = parameterChannelKey;
        }

        /// <summary>
        /// The chained constructor first sets FormatOverride to string.Empty, and this body then
        /// replaces it with the given value.
        /// </summary>
        public Parameter(string identifier, string name, string description, double maximumValue, double minimumValue, double warningMaximumValue, double warningMinimumValue, double offsetValue, uint dataBitMask, uint errorBitMask, string conversionFunctionName, List<string> parameterGroupIdentifiers, string parameterChannelKey, string applicationName, string formatOverride)
            : this(identifier, name, description, maximumValue, minimumValue, warningMaximumValue, warningMinimumValue, offsetValue, dataBitMask, errorBitMask, conversionFunctionName, parameterGroupIdentifiers, new List<uint>(), applicationName)
        {
            this.ParameterChannelKey = parameterChannelKey;
            this.FormatOverride = formatOverride;
        }

        /// <summary>
        /// Wraps the single channel id in a one-element list, so channelId 7 becomes the list [7]
        /// passed down the chain.
        /// </summary>
        public Parameter(string identifier, string name, string description, double maximumValue, double minimumValue, double warningMaximumValue, double warningMinimumValue, double offsetValue, uint dataBitMask, uint errorBitMask, string conversionFunctionName, List<string> parameterGroupIdentifiers, uint channelId, string applicationName)
            : this(identifier, name, description, maximumValue, minimumValue, warningMaximumValue, warningMinimumValue, offsetValue, dataBitMask, errorBitMask, conversionFunctionName, parameterGroupIdentifiers, new List<uint>()
            {
                channelId
            }, applicationName)
        {
        }

        public Parameter(string identifier, string name, string description, double maximumValue, double minimumValue, double warningMaximumValue, double warningMinimumValue, double offsetValue, uint dataBitMask, uint errorBitMask, string conversionFunctionName, List<string> parameterGroupIdentifiers, List<uint> channelIds, string applicationName)
            : this(identifier, name, description, maximumValue, minimumValue, warningMaximumValue, warningMinimumValue, offsetValue, dataBitMask, errorBitMask, conversionFunctionName, parameterGroupIdentifiers, channelIds, applicationName, string.Empty)
        {
        }

        /// <summary>
        /// Main validating constructor; every overload except the one taking channel ids and units
        /// ends up here.
        /// </summary>
        public Parameter(string identifier, string name, string description, double maximumValue, double minimumValue, double warningMaximumValue, double warningMinimumValue, double offsetValue, uint dataBitMask, uint errorBitMask, string conversionFunctionName, List<string> parameterGroupIdentifiers, List<uint> channelIds, string applicationName, string formatOverride)
            : base(identifier, name, description, maximumValue, minimumValue, warningMaximumValue, warningMinimumValue, offsetValue, conversionFunctionName, dataBitMask, errorBitMask, applicationName, parameterGroupIdentifiers, channelIds)
        {
            // These checks run only after the base constructor has already received the same
            // arguments, so any validation there comes first. A null or empty name or identifier,
            // or a null group list, raises ArgumentNullException, while an empty group list is
            // accepted.
            if (string.IsNullOrEmpty(name))
            {
                throw new System.ArgumentNullException(nameof(name), "Name cannot be null or empty.");
            }

            if (string.IsNullOrEmpty(identifier))
            {
                throw new System.ArgumentNullException(nameof(identifier), "Identifier cannot be null or empty.");
            }

            if (parameterGroupIdentifiers == null)
            {
                throw new System.ArgumentNullException(nameof(parameterGroupIdentifiers), "Parameter Group Identifiers cannot be null.");
            }

            // Overloads without a format override reach this line with string.Empty.
            this.FormatOverride = formatOverride;
        }

        /// <summary>
        /// Single-channel overload with no application name: the id goes into a one-element list
        /// and string.Empty is used for the application.
        /// </summary>
        public Parameter(string identifier, string name, string description, double maximumValue, double minimumValue, double warningMaximumValue, double warningMinimumValue, double offsetValue, uint dataBitMask, uint errorBitMask, string conversionFunctionName, List<string> parameterGroupIdentifiers, uint channelId)
            : this(identifier, name, description, maximumValue, minimumValue, warningMaximumValue, warningMinimumValue, offsetValue, dataBitMask, errorBitMask, conversionFunctionName, parameterGroupIdentifiers, new List<uint>()
            {
                channelId
            }, string.Empty)
        {
        }

        public Parameter(string identifier, string name, string description, double maximumValue, double minimumValue, double warningMaximumValue, double warningMinimumValue, double offsetValue, uint dataBitMask, uint errorBitMask, string conversionFunctionName, List<string> parameterGroupIdentifiers, List<uint> channelIds)
            : this(identifier, name, description, maximumValue, minimumValue, warningMaximumValue, warningMinimumValue, offsetValue, dataBitMask, errorBitMask, conversionFunctionName, parameterGroupIdentifiers, channelIds, string.Empty)
        {
        }

        /// <summary>
        /// With no group identifiers and no channel ids given, both become new empty lists before
        /// the key is stored.
        /// </summary>
        public Parameter(string identifier, string name, string description, double maximumValue, double minimumValue, double warningMaximumValue, double warningMinimumValue, double offsetValue, uint dataBitMask, uint errorBitMask, string conversionFunctionName, string parameterChannelKey)
            : this(identifier, name, description, maximumValue, minimumValue, warningMaximumValue, warningMinimumValue, offsetValue, dataBitMask, errorBitMask, conversionFunctionName, new List<string>(), new List<uint>())
        {
            this.ParameterChannelKey = parameterChannelKey;
        }

        public Parameter(string identifier, string name, string description, double maximumValue, double minimumValue, double warningMaximumValue, double warningMinimumValue, double offsetValue, uint dataBitMask, uint errorBitMask, string conversionFunctionName, List<uint> channelIds)
            : this(identifier, name, description, maximumValue, minimumValue, warningMaximumValue, warningMinimumValue, offsetValue, dataBitMask, errorBitMask, conversionFunctionName, new List<string>(), channelIds)
        {
        }

        /// <summary>
        /// Calls the 14-argument overload directly with an empty group list, a one-element channel
        /// list and an empty application name.
        /// </summary>
        public Parameter(string identifier, string name, string description, double maximumValue, double minimumValue, double warningMaximumValue, double warningMinimumValue, double offsetValue, uint dataBitMask, uint errorBitMask, string conversionFunctionName, uint channelId)
            : this(identifier, name, description, maximumValue, minimumValue, warningMaximumValue, warningMinimumValue, offsetValue, dataBitMask, errorBitMask, conversionFunctionName, new List<string>(), new List<uint>()
            {
                channelId
            }, string.Empty)
        {
        }

        /// <summary>
        /// Channel-key overload with units: builds with an empty channel list, then sets the key,
        /// replaces the empty format override chained in from below, and sets the unit.
        /// </summary>
        public Parameter(string identifier, string name, string description, double maximumValue, double minimumValue, double warningMaximumValue, double warningMinimumValue, double offsetValue, uint dataBitMask, uint errorBitMask, string conversionFunctionName, List<string> parameterGroupIdentifiers, string parameterChannelKey, string applicationName, string formatOverride, string units)
            : this(identifier, name, description, maximumValue, minimumValue, warningMaximumValue, warningMinimumValue, offsetValue, dataBitMask, errorBitMask, conversionFunctionName, parameterGroupIdentifiers, new List<uint>(), applicationName)
        {
            this.ParameterChannelKey = parameterChannelKey;
            this.FormatOverride = formatOverride;
            this.Unit = units;
        }

        /// <summary>
        /// Runs the same checks as the 15-argument validating constructor and also sets the unit.
        /// It chains straight to the base rather than through that constructor, so a change to the
        /// validation has to be made in both.
        /// </summary>
        public Parameter(string identifier, string name, string description, double maximumValue, double minimumValue, double warningMaximumValue, double warningMinimumValue, double offsetValue, uint dataBitMask, uint errorBitMask, string conversionFunctionName, List<string> parameterGroupIdentifiers, List<uint> channelIds, string applicationName, string formatOverride, string units)
            : base(identifier, name, description, maximumValue, minimumValue, warningMaximumValue, warningMinimumValue, offsetValue, conversionFunctionName, dataBitMask, errorBitMask, applicationName, parameterGroupIdentifiers, channelIds)
        {
            if (string.IsNullOrEmpty(name))
            {
                throw new System.ArgumentNullException(nameof(name), "Name cannot be null or empty.");
            }

            if (string.IsNullOrEmpty(identifier))
            {
                throw new System.ArgumentNullException(nameof(identifier), "Identifier cannot be null or empty.");
            }

            if (parameterGroupIdentifiers == null)
            {
                throw new System.ArgumentNullException(nameof(parameterGroupIdentifiers), "Parameter Group Identifiers cannot be null.");
            }

            this.FormatOverride = formatOverride;
            this.Unit = units;
        }

        public override event System.EventHandler? UnderlyingDataSourceChanged;

        /// <summary>
        /// Fixed for every instance of this class.
        /// </summary>
        public override ParameterType ParameterType => ParameterType.GroundStation;

        /// <summary>
        /// Keeps the current group identifiers but copies them into a new list with ToList, so
        /// later changes to the copy's groups leave this instance's list alone.
        /// </summary>
        internal Parameter CreateCopy(List<uint> newChannelIds)
        {
            return this.CreateCopy(newChannelIds, this.GroupIdentifiers.ToList());
        }

        /// <summary>
        /// The copy is built with an empty channel id list and the given group ids. It then
        /// receives this instance's Channels through SetChannels and its ChannelIds through
        /// MergeChannelIds, both read before the copy exists.
        /// </summary>
        internal Parameter CreateCopyWithExistingChannels(List<string> newGroupIds)
        {
            var existingChannels = this.Channels;
            var existingChannelIds = this.ChannelIds;
            var copy = CreateCopy(new List<uint>(), newGroupIds);
            copy.SetChannels(existingChannels);
            copy.MergeChannelIds(existingChannelIds);
            return copy;
        }

        /// <summary>
        /// Shifts every channel id by the offset and drops duplicate group ids. For example,
        /// channel ids 10 and 11 with offset 100 become 110 and 111, and groups A, B, A become A,
        /// B.
        /// </summary>
        internal Parameter CreateCopy(uint channelIdOffset)
        {
            var newChannelIds = this.ChannelIds.Select(c => c + channelIdOffset).ToList();
            var newGroupIds = this.GroupIdentifiers.Distinct().ToList();
            return this.CreateCopy(newChannelIds, newGroupIds);
        }

        /// <summary>
        /// Goes through the 14-argument constructor, so the copy is validated like a new parameter
        /// and holds string.Empty as format override until the initializer sets it. Identifier,
        /// Name and Description are read through their getters, so the copy receives the values
        /// those getters return. Only the properties passed here or listed in the initializer come
        /// from this instance. Others, such as Unit or ParameterChannelKey, keep whatever the
        /// constructors give them.
        /// </summary>
        internal Parameter CreateCopy(List<uint> newChannelIds, List<string> newGroupIds)
        {
            return new Parameter(this.Identifier, this.Name, this.Description, this.MaximumValue, this.MinimumValue, this.WarningMaximumValue, this.WarningMinimumValue, this.OffsetValue, this.DataBitMask, this.ErrorBitmask, this.ConversionFunctionName, newGroupIds, newChannelIds, this.ApplicationName)
            {
                DataBitMask = this.DataBitMask,
                ByteOrder = this.ByteOrder,
                BitShift = this.BitShift,
                FormatOverride = this.FormatOverride
            };
        }

        public override string ToString()
        {
            // Adds the number of Channels to the base description.
            return $"Parameter: {base.ToString()}, Channel count {this.Channels.Count}";
        }

        /// <summary>
        /// Adds each given group id that is not already present. Except also drops repeats within
        /// the input, so existing A plus input A, B, B adds B once. A null list leaves the groups
        /// unchanged.
        /// </summary>
        internal void MergeGroupIds(List<string>? groupIdentifiers)
        {
            if (groupIdentifiers == null)
            {
                return;
            }

            foreach (var groupId in groupIdentifiers.Except(this.GroupIdentifiers))
            {
                this.GroupIdentifiers.Add(groupId);
            }
        }
    }
}
