/*
 * Holds two serializers for FormulaConversion that share one wire layout of four strings: name,
 * units, format string and formula. Both write a null formula as an empty string. They differ only
 * on read: the Version13 class also builds an FdlExpressionAdapter from the formula, and the
 * Version0 class does not. The selector on each class ties it to its own message version.
 */
using System.IO;
using SELNEVO.Core;
using PRIDETIX.SqlRace.Domain.Extensions;
using PRIDETIX.SqlRace.Messaging.Interface;

namespace PRIDETIX.SqlRace.Domain.Serialization
{
    internal class BinaryFormulaConversionSerializer : IStreamSerializer2<FormulaConversion>, ISelectableSerializer
    {
        public FormulaConversion Deserialize(Stream stream)
        {
            var name = stream.ReadString();
            var units = stream.ReadString();
            var format = stream.ReadString();
            var formula = stream.ReadString();
            return new FormulaConversion(name, units, format, formula);
        }

        public void Serialize(FormulaConversion formulaConversion, Stream stream)
        {
            stream.WriteString(formulaConversion.Name);
            stream.WriteString(formulaConversion.Units);
            stream.WriteString(formulaConversion.FormatString);
            // A null formula is written as an empty string, so it reads back as empty text, not
            // null.
            stream.WriteString(formulaConversion.Formula ?? string.Empty);
        }

        public SerializerSelector selector => new SerializerSelector(MessageEntityType.FormulaConversion, MessageVersion.Version0);
    }

    internal class BinaryFormulaConversionSerializerV1 : IStreamSerializer2<FormulaConversion>, ISelectableSerializer
    {
        public FormulaConversion Deserialize(Stream stream)
        {
            var name = stream.ReadString();
            var units = stream.ReadString();
            var format = stream.ReadString();
            var formula = stream.ReadString();
            // The adapter receives a rewritten copy of the formula. In that copy, each $ followed
            // by FdlExpressionParameterName becomes that name wrapped in square brackets. The
            // FormulaConversion itself keeps the formula text exactly as read.
            return new FormulaConversion(name, units, format, formula,
                new FdlExpressionAdapter(formula.Replace('$' + FdlExpressionAdapter.FdlExpressionParameterName,
                    '[' + FdlExpressionAdapter.FdlExpressionParameterName + ']')));
        }

        public void Serialize(FormulaConversion formulaConversion, Stream stream)
        {
            stream.WriteString(formulaConversion.Name);
            stream.WriteString(formulaConversion.Units);
            stream.WriteString(formulaConversion.FormatString);
            // Writing matches the Version0 class byte for byte; only Deserialize differs between
            // the two.
            stream.WriteString(formulaConversion.Formula ?? string.Empty);
        }

        public SerializerSelector selector => new SerializerSelector(MessageEntityType.FormulaConversion,
            MessageVersion.Version13);
    }
}
