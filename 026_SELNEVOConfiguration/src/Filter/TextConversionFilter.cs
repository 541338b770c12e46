/*
 * Forwards a text conversion's name, unit, format, lookup table and default value to a wrapped
 * instance, leaving subclasses to override only what they change.
 */
namespace SELNEVO.Configuration.Filter
{
    using System;
    using System.Collections.Generic;
    using TextEntities = SELNEVO.Configuration;

    public abstract class TextConversionFilter : TextEntities.TextConversion
    {
        private readonly TextEntities.TextConversion textConversion;

        /// <summary>
        /// Throws ArgumentNullException for a null conversion, so the forwarding getters never see
        /// a null wrapped instance.
        /// </summary>
        protected TextConversionFilter(TextEntities.TextConversion textConversion)
        {
            this.textConversion = textConversion ?? throw new ArgumentNullException(nameof(textConversion));
        }

        public override string Name => textConversion.Name;

        public override string Unit => textConversion.Unit;

        public override string Format => textConversion.Format;

        public override IReadOnlyDictionary<double, string> Table => textConversion.Table;

        public override string DefaultValue => textConversion.DefaultValue;
    }
}
