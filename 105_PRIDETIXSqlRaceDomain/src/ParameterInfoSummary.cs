/*
 * Holds a parameter's summary metadata on top of ParameterBase, together with storage-level fields
 * such as configuration set, numeric Id, owner, channel offset, language, function code and
 * channels. Its ParameterType is not stored on its own but is cast from Discriminator, and
 * ToString flattens the main fields into one comma-separated line.
 */
using System;
using System.Collections.Generic;
using PRIDETIX.SqlRace.Domain.Collections;
using PRIDETIX.SqlRace.Enumerators;

namespace PRIDETIX.SqlRace.Domain
{
    internal sealed class ParameterInfoSummary : ParameterBase
    {
        /// <summary>
        /// Supplies the identity function s =&gt; s in the place where the other constructor takes
        /// a decryption function, then passes every other argument on unchanged.
        /// </summary>
        public ParameterInfoSummary(string identifier, string name, string description, double maximumValue, double minimumValue, double warningMaximumValue, double warningMinimumValue, double offsetValue, string conversionFunctionName, uint dataBitMask, uint errorBitMask, string applicationName, List<string> groupIdentifiers)
            : this(s => s, identifier, name, description, maximumValue, minimumValue, warningMaximumValue, warningMinimumValue, offsetValue, conversionFunctionName, dataBitMask, errorBitMask, applicationName, groupIdentifiers)
        {
        }

        public ParameterInfoSummary(Func<string, string> decryptionFunc, string identifier, string name, string description, double maximumValue, double minimumValue, double warningMaximumValue, double warningMinimumValue, double offsetValue, string conversionFunctionName, uint dataBitMask, uint errorBitMask, string applicationName, List<string> groupIdentifiers)
            : base(decryptionFunc, identifier, name, description, maximumValue, minimumValue, warningMaximumValue, warningMinimumValue, offsetValue, conversionFunctionName, dataBitMask, errorBitMask, applicationName, groupIdentifiers)
        {
        }

        public override event EventHandler UnderlyingDataSourceChanged;

        public uint ChannelOffset { get; set; }
        public List<IChannel> Channels { get; set; }
        public int ConfigurationSetId { get; set; }
        public short Discriminator { get; set; }
        public string FunctionCode { get; set; }
        public int Id { get; set; }
        public LanguageType LanguageType { get; set; }
        public uint OwnerId { get; set; }

        /// <summary>
        /// The short Discriminator is cast directly to ParameterType, so it must hold a defined
        /// ParameterType value for code that switches on ParameterType to match a case.
        /// </summary>
        public override ParameterType ParameterType => (ParameterType)Discriminator;

        public override string ToString()
        {
            // Fields are joined with commas and the group identifiers with "|"; for example,
            // groups A and B end the line with ",A|B".
            return string.Format("{0},{1},{2},{3},{4},{5},{6},{7},{8}", ConfigurationSetId, Id, Identifier, Name, Description, ApplicationName, ChannelOffset, OwnerId, string.Join("|", GroupIdentifiers));
        }
    }
}
