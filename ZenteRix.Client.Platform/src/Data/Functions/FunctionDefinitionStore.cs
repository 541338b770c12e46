using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using ZenteRix.Api.Data.Functions;

namespace ZenteRix.Client.Platform.Data.Functions
{
    /// <summary>
    /// Keeps each saved FDL function definition as an XML file, "{instance identifier}.xml", in the functions folder:
    /// a Function element with the definition's options, its code, its input parameter identifiers and an Output
    /// element an output parameter definition. A value that is not set is left out.
    /// </summary>
    public sealed class FunctionDefinitionStore
    {
        /// <summary>
        /// Load reads only files ending in this extension.
        /// </summary>
        private const string FileExtension = ".xml";

        private readonly string folderPath;

        public FunctionDefinitionStore(string folderPath)
        {
            this.folderPath = folderPath;
        }

        public IEnumerable<FunctionDefinition> Load()
        {
            // No folder means nothing has been saved yet. Save creates the folder.
            if (!Directory.Exists(folderPath))
            {
                return Enumerable.Empty<FunctionDefinition>();
            }

            // Reads every file now, once. A file that cannot be parsed throws out of Load.
            return Directory.GetFiles(folderPath, "*" + FileExtension).Select(f => Read(XDocument.Load(f).Root)).ToList();
        }

        public void Save(IFunctionDefinition functionDefinition)
        {
            // Does nothing when the folder already exists.
            Directory.CreateDirectory(folderPath);
            // Attribute gives null for an unset value, and XElement ignores null content, so the
            // attribute is left out. Code holds FDL code only; other implementations write it
            // empty. Only outputs of the concrete FunctionOutputParameterDefinition type are
            // written.
            var element = new XElement("Function",
                Attribute("Id", functionDefinition.InstanceIdentifier),
                Attribute("ImplementationId", functionDefinition.ImplementationDefinition.ImplementationId),
                Attribute("Name", functionDefinition.Name),
                Attribute("CalculateOverWholeSession", functionDefinition.CalculateOverWholeSession),
                Attribute("InterpolateBetweenSamples", functionDefinition.InterpolateBetweenSamples),
                Attribute("JoinGapsAroundNull", functionDefinition.JoinGapsAroundNull),
                Attribute("StoreInSession", functionDefinition.StoreInSession),
                Attribute("FunctionMode", functionDefinition.FunctionMode),
                Attribute("CalculationMode", functionDefinition.CalculationModeInfoDefinition.Mode),
                Attribute("Frequency", functionDefinition.CalculationModeInfoDefinition.Frequency),
                new XElement("Code", (functionDefinition.ImplementationDefinition as IFdlFunctionImplementationDefinition)?.FunctionCode ?? string.Empty),
                functionDefinition.InputParameterIdentifiers.Select(i => new XElement("Input", i)),
                functionDefinition.OutputParameterDefinitions.OfType<FunctionOutputParameterDefinition>().Select(o => new XElement("Output",
                    Attribute("Name", o.Name),
                    Attribute("ApplicationName", o.ApplicationName),
                    Attribute("Description", o.Description),
                    Attribute("BitShift", o.BitShift),
                    Attribute("ByteOrder", o.ByteOrder),
                    Attribute("ConversionFunctionName", o.ConversionFunctionName),
                    Attribute("DataBitMask", o.DataBitMask),
                    Attribute("ErrorBitMask", o.ErrorBitMask),
                    Attribute("FormatOverride", o.FormatOverride),
                    Attribute("Format", o.Format),
                    Attribute("MaximumValue", o.MaximumValue),
                    Attribute("MinimumValue", o.MinimumValue),
                    Attribute("OffsetValue", o.OffsetValue),
                    Attribute("ShowInBrowser", o.ShowInBrowser),
                    Attribute("Units", o.Units),
                    Attribute("WarningMaximumValue", o.WarningMaximumValue),
                    Attribute("WarningMinimumValue", o.WarningMinimumValue))));
            // The file is named by the instance identifier, so saving again overwrites it and a
            // rename keeps the same file.
            new XDocument(element).Save(FilePath(functionDefinition.InstanceIdentifier));
        }

        public void Delete(Guid instanceIdentifier)
        {
            // File.Delete raises no error when the file itself is missing.
            File.Delete(FilePath(instanceIdentifier));
        }

        private string FilePath(Guid instanceIdentifier)
        {
            // Load never parses the file name; it reads the Id attribute instead.
            return Path.Combine(folderPath, instanceIdentifier.ToString("D") + FileExtension);
        }

        private static FunctionDefinition Read(XElement element)
        {
            // Id, ImplementationId, the four flags, both modes and Frequency must be present,
            // because the non-nullable casts and parsers throw on a missing attribute. Name may be
            // absent. A definition read back always has an FDL implementation.
            var functionDefinition = new FunctionDefinition(Guid.Parse((string)element.Attribute("Id")),
                new FdlFunctionImplementationDefinition(Guid.Parse((string)element.Attribute("ImplementationId")))
                {
                    FunctionCode = (string)element.Element("Code")
                })
            {
                Name = (string)element.Attribute("Name"),
                CalculateOverWholeSession = (bool)element.Attribute("CalculateOverWholeSession"),
                InterpolateBetweenSamples = (bool)element.Attribute("InterpolateBetweenSamples"),
                JoinGapsAroundNull = (bool)element.Attribute("JoinGapsAroundNull"),
                StoreInSession = (bool)element.Attribute("StoreInSession"),
                FunctionMode = Enum.Parse<FunctionMode>((string)element.Attribute("FunctionMode"))
            };
            functionDefinition.CalculationModeInfoDefinition.Mode = Enum.Parse<CalculationMode>((string)element.Attribute("CalculationMode"));
            // The double cast reads XML number text, matching the invariant text Attribute writes.
            functionDefinition.CalculationModeInfoDefinition.Frequency = (double)element.Attribute("Frequency");
            functionDefinition.AddInputParameterIdentifiers(element.Elements("Input").Select(i => i.Value));
            foreach (var o in element.Elements("Output"))
            {
                // An absent ByteOrder means none.
                var byteOrder = (string)o.Attribute("ByteOrder");
                // BitShift is read as int and narrowed to short. DataBitMask, OffsetValue and
                // ShowInBrowser are required. ErrorBitMask and the warning limits may be absent.
                functionDefinition.AddOutputParameterDefinition(new FunctionOutputParameterDefinition((string)o.Attribute("Name"),
                    (string)o.Attribute("ApplicationName"), (string)o.Attribute("Description"), (short)(int)o.Attribute("BitShift"),
                    byteOrder == null ? null : Enum.Parse<ByteOrderType>(byteOrder), (string)o.Attribute("ConversionFunctionName"),
                    (uint)o.Attribute("DataBitMask"), (uint?)o.Attribute("ErrorBitMask"), (string)o.Attribute("FormatOverride"),
                    (string)o.Attribute("Format"), (string)o.Attribute("MaximumValue"), (string)o.Attribute("MinimumValue"),
                    (double)o.Attribute("OffsetValue"), (bool)o.Attribute("ShowInBrowser"), (string)o.Attribute("Units"),
                    (double?)o.Attribute("WarningMaximumValue"), (double?)o.Attribute("WarningMinimumValue")));
            }

            return functionDefinition;
        }

        private static XAttribute Attribute(string name, object value)
        {
            // Formattable values are written in the invariant culture so they read back under any
            // culture; 2.5 is written "2.5", never "2,5". Enums are excluded so they are written
            // by name, which Enum.Parse reads.
            return value == null ? null : new XAttribute(name, value is IFormattable formattable && !(value is Enum)
                ? formattable.ToString(null, CultureInfo.InvariantCulture)
                : value);
        }
    }
}
