/*
 * Holds one immutable text conversion that maps numeric values to strings, with a default string
 * and unit and format text, all fixed at construction.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;

namespace SELNEVO.Configuration.Impl
{
    internal sealed class TextConversionImpl : TextConversion
    {
        private readonly string name;
        private readonly string applicationName;
        private readonly string unit;
        private readonly string format;
        private readonly ImmutableDictionary<double, string> table;
        private readonly string defaultValue;

        public TextConversionImpl(string name, string applicationName, string unit, string format, IDictionary<double, string> table, string defaultValue)
        {
            this.name = name ?? throw new ArgumentNullException(nameof(name));
            this.applicationName = applicationName ?? throw new ArgumentNullException(nameof(applicationName));
            this.unit = unit ?? throw new ArgumentNullException(nameof(unit));
            this.format = format ?? throw new ArgumentNullException(nameof(format));
            // The null-conditional call yields null only when table is null, and that null
            // triggers the exception. Otherwise the entries are copied into an immutable
            // dictionary, so later changes to the caller's dictionary do not show through Table.
            this.table = (table?.ToImmutableDictionary()) ?? throw new ArgumentNullException(nameof(table));
            // The default text is required, although an empty string is accepted.
            this.defaultValue = defaultValue ?? throw new ArgumentNullException(nameof(defaultValue));
        }

        public override string Name => name;

        public override string ApplicationName => applicationName;

        public override string Unit => unit;

        public override string Format => format;

        public override IReadOnlyDictionary<double, string> Table => table;

        public override string DefaultValue => defaultValue;
    }
}
