/*
 * Supplies a fixed list of display format strings, such as in a property grid dropdown. Because
 * the list is not exclusive, a format outside it can still be entered. "Hex" ends in x, so
 * FdlV1FunctionValidator treats its limits as hexadecimal.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace ZenteRix.Plugins.FunctionEditor.ViewModels.TypeConverters
{
    internal sealed class FormatTypeConverter : TypeConverter
    {
        public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
        {
            var standardValues = new List<string>
            {
                "0",
                "0.0",
                "0.00",
                "0.000",
                "0.00 x 10e",
                "Hex",
                "Char",
                "String",
                "Binary",
                "Octal"
            };
            return new StandardValuesCollection(standardValues);
        }

        public override bool GetStandardValuesExclusive(ITypeDescriptorContext context)
        {
            return false;
        }

        public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
        {
            return true;
        }
    }
}
