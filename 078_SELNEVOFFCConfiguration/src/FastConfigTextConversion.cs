/*
 * Presents a Conversion message whose oneof holds TextDef as a TextConversion. The parallel key
 * and text lists are merged into a read-only dictionary, built once on first access to Table and
 * reused afterwards. DefaultValue and the shared fields are read straight from the message.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

using SELNEVO.FFC.Configuration.Format.Protobuf;

namespace SELNEVO.FFC.Configuration
{
    internal class FastConfigTextConversion : SELNEVO.Configuration.TextConversion
    {
        private readonly string applicationName;
        private readonly Format.Protobuf.Conversion apbConversion;
        private readonly Lazy<IReadOnlyDictionary<double, string>> table;

        internal FastConfigTextConversion(string applicationName, Format.Protobuf.Conversion apbConversion)
        {
            this.applicationName = applicationName;
            this.apbConversion = apbConversion;
            // With PublicationOnly, threads that race on first access may each build a table, but
            // all of them receive the single published dictionary.
            this.table = new Lazy<IReadOnlyDictionary<double, string>>(this.MakeLookupTable, System.Threading.LazyThreadSafetyMode.PublicationOnly);
        }

        private IReadOnlyDictionary<double, string> MakeLookupTable()
        {
            var textDef = this.apbConversion.TextDef;
            var mutablePairs = new Dictionary<double, string>();
            // Only positions present in both lists are paired. For example, three keys and two
            // texts give two entries, and the third key is dropped.
            var count = Math.Min(textDef.LookupKeys.Count, textDef.LookupTextValues.Count);
            for (int i = 0; i < count; i++)
            {
                // The indexer overwrites earlier entries, so a repeated key keeps its last text.
                // For example, keys [1, 1] with texts ["a", "b"] give {1: "b"}.
                mutablePairs[textDef.LookupKeys[i]] = textDef.LookupTextValues[i];
            }
            // The dictionary is wrapped, not copied, and nothing else holds a reference to it, so
            // the result cannot be changed afterwards.
            return new ReadOnlyDictionary<double, string>(mutablePairs);
        }

        public override string ApplicationName
        {
            get => this.applicationName;
        }

        public override IReadOnlyDictionary<double, string> Table
        {
            get => this.table.Value;
        }

        public override string DefaultValue
        {
            // Read directly from the text definition on each access, separately from the lookup
            // table.
            get => this.apbConversion.TextDef.DefaultTextValue;
        }

        public override string Name
        {
            get => this.apbConversion.Name;
        }

        public override string Unit
        {
            get => this.apbConversion.Unit;
        }

        public override string Format
        {
            get => this.apbConversion.Format;
        }
    }
}
