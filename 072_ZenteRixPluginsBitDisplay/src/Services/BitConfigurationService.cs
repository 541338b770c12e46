/*
 * Keeps per-bit display settings for parameters (number, active flag, caption, off and on brushes,
 * off and on labels, navigation page id) in two stores: an XML string under the BitOptions key on
 * each parameter's model, and a shared comma-separated file whose path is kept in the plugin
 * configuration. ProcessConfigurationFile clears a cache keyed by parameter name and re-reads the
 * file on the dispatcher, whenever RefreshBitConfigurations is called or the configuration service
 * raises ConfigurationSaved. GetBitOptionsValue uses the cached file entry when the model's
 * UseBitConfigFile flag is set, else the model's XML, else a blank set sized by data type that it
 * writes back to the model. WriteBitConfigToConfigFile exports in the column layout the reader
 * expects, with colours as decimal BGR integers. BitConfigurationSaved fires after a model's
 * options are written and after each file read that passes the access check.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reactive.Concurrency;
using System.Windows.Media;
using System.Xml.Linq;

using Microsoft.VisualBasic.FileIO;

using ZenteRix.Api;
using ZenteRix.Api.Configuration;
using ZenteRix.Api.Core;
using ZenteRix.Api.Core.Diagnostics;
using ZenteRix.Api.Core.Signals;
using ZenteRix.Api.Data.Parameters;
using ZenteRix.Api.Extensions;
using ZenteRix.Api.Model;
using ZenteRix.Api.Presentation;
using ZenteRix.Api.Presentation.Dialogs;
using ZenteRix.Api.Status;
using ZenteRix.Plugins.BitDisplay.Interfaces;
using ZenteRix.Plugins.BitDisplay.Models;
using ZenteRix.Plugins.BitDisplay.Properties;

namespace ZenteRix.Plugins.BitDisplay.Services
{
    internal sealed class BitConfigurationService : IBitConfigurationService
    {
        /// <summary>
        /// Each bit in a file line takes CsvItemsPerParameter - 1 = 7 fields (number, active,
        /// caption, off colour, on colour, off label, on label), and every use of the constant
        /// subtracts one; the first field of a line is the parameter name.
        /// </summary>
        private const int CsvItemsPerParameter = 8;

        /// <summary>
        /// Reader and writer of the model XML must agree on these names; the shape is a BitOptions
        /// root holding one Bit element per bit with these attributes.
        /// </summary>
        private const string BitOptionsElement = "BitOptions";
        private const string BitElement = "Bit";
        /// <summary>
        /// Key under the Plugins section, scoped by the plugin description, that holds the path of
        /// the shared bit file.
        /// </summary>
        private const string BitConfigurationFile = "BitConfigurationFile";

        private const string OffColourAttribute = "OFFColour";
        private const string OnColourAttribute = "ONColour";
        private const string NumberAttribute = "Number";
        private const string ActiveAttribute = "Active";
        private const string CaptionAttribute = "Caption";
        private const string OffLabelAttribute = "OFFLabel";
        private const string OnLabelAttribute = "ONLabel";
        private const string NavigationPageIdAttribute = "NavigationPageId";

        private readonly IConfigurationService configurationService;
        private readonly IFileSystemProvider fileSystemProvider;
        private readonly IDialogProvider dialogProvider;
        private readonly IDispatcherSchedulerProvider schedulerProvider;
        private readonly ILogger logger;
        private readonly ISignalBus signalBus;
        /// <summary>
        /// Read once at construction and replaced by SetBitConfigurationFilePath; a null or empty
        /// value turns off file loading.
        /// </summary>
        private string bitConfigurationFilePath;
        /// <summary>
        /// Filled only from the shared file and keyed by its first column with the default
        /// case-sensitive comparison, then matched against IParameterController.Name; cleared at
        /// the start of every reprocess.
        /// </summary>
        readonly Dictionary<string, ParameterConfiguration> processedConfigurationData = new Dictionary<string, ParameterConfiguration>();

        /// <summary>
        /// Lets listeners fetch configurations again after a model is written or the shared file
        /// has been read.
        /// </summary>
        public event EventHandler BitConfigurationSaved;

        public BitConfigurationService(ILogger logger, IFileSystemProvider fileSystemProvider, IConfigurationService configurationService, ISignalBus signalBus, IDialogProvider dialogProvider,
            IDispatcherSchedulerProvider schedulerProvider)
        {
            this.fileSystemProvider = fileSystemProvider;
            this.logger = logger;
            this.signalBus = signalBus;
            this.dialogProvider = dialogProvider;
            this.configurationService = configurationService;
            // The path is read before the default is registered below, and the cache stays empty
            // until a reprocess runs.
            this.bitConfigurationFilePath = this.GetBitConfigurationFilePath();
            this.schedulerProvider = schedulerProvider;

            this.RegisterDefaultBitDisplayConfigurations();
            // The constructor does not load the file itself, so the cache has data only after
            // RefreshBitConfigurations or a configuration save.
            this.configurationService.ConfigurationSaved += this.OnConfigurationSaved;
        }

        /// <summary>
        /// Packs the colour as the integer 0xBBGGRR and writes it in decimal, with alpha dropped,
        /// which is the layout ConvertToMediaColor reads. E.g. R=0x12, G=0x34, B=0x56 gives hex
        /// 563412, written as 5649426; pure black gives 0, which the reader turns into transparent.
        /// </summary>
        public string ConvertToFileColor(SolidColorBrush color)
        {
            var red = color.Color.B.ToString("X2");
            var green = color.Color.G.ToString("X2");
            var blue = (int.Parse(red + green + color.Color.R.ToString("X2"), NumberStyles.HexNumber));

            return blue.ToString();
        }

        /// <summary>
        /// The success flag of TryGetStringValue is ignored, so a missing entry returns the out
        /// value as that call left it.
        /// </summary>
        public string GetBitConfigurationFilePath()
        {
            string bitConfigurationFilePath;
            this.configurationService.TryGetStringValue("Plugins", Resources.PluginDescription, BitConfigurationFile, out bitConfigurationFilePath);
            return bitConfigurationFilePath;
        }

        /// <summary>
        /// Chooses by priority: the cached file entry when the model's UseBitConfigFile flag is
        /// true and the name is cached, else the model's BitOptions XML, else a default set saved
        /// to the model. usingBitConfig reports the flag, not whether the cache was used.
        /// </summary>
        public ParameterConfiguration GetBitOptionsValue(IParameterController parameterController, out bool usingBitConfig)
        {
            // The flag stays false when the model is null, so the cache branch runs only with a
            // model present, which ApplyNavigationPageIdFromModel relies on.
            usingBitConfig = false;
            if (parameterController.Model != null)
            {
                parameterController.Model.TryGetValue("UseBitConfigFile", out usingBitConfig);
            }

            ParameterConfiguration pc;
            if (usingBitConfig && this.processedConfigurationData.ContainsKey(parameterController.Name))
            {
                pc = this.processedConfigurationData[parameterController.Name];
                // Navigation page id is per-parameter (stored in model), not in the shared config file,
                // so always read it from the current parameter's model
                this.ApplyNavigationPageIdFromModel(parameterController.Model, pc);
            }
            else if (parameterController.Model != null && parameterController.Model.TryGetValue(BitOptionsElement, out string attributeValue) && attributeValue != null)
            {
                // An unparseable string throws XmlException out of this method; Descendants then
                // treats each nested element as one bit, and bits are sorted by number whatever
                // their XML order.
                var parsedModel = XElement.Parse(attributeValue);
                var bitConfiguration = new List<BitConfiguration>();
                foreach (var element in parsedModel.Descendants())
                {
                    var offColour = ColorTranslator.FromHtml(element.GetAttributeValue(OffColourAttribute)).ToMediaColor();
                    // Returns the matching preset brush from Constants.BitDisplaySolidBrushes when
                    // one has the same colour, otherwise builds a new brush.
                    var offColourBrush = Constants.BitDisplaySolidBrushes.FirstOrDefault(b => b.Color == offColour) ?? offColour.ToSolidColorBrush(true);

                    var onColour = ColorTranslator.FromHtml(element.GetAttributeValue(OnColourAttribute)).ToMediaColor();
                    var onColourBrush = Constants.BitDisplaySolidBrushes.FirstOrDefault(b => b.Color == onColour) ?? onColour.ToSolidColorBrush(true);

                    // A missing or unparseable id becomes Guid.Empty instead of failing the parse.
                    if (!Guid.TryParse(element.GetAttributeValue(NavigationPageIdAttribute), out Guid navigationPageId))
                    {
                        navigationPageId = Guid.Empty;
                    }

                    bitConfiguration.Add(new BitConfiguration(
                        Convert.ToInt32(element.GetAttributeValue(NumberAttribute)),
                        Convert.ToBoolean(element.GetAttributeValue(ActiveAttribute)),
                        element.GetAttributeValue(CaptionAttribute),
                        offColourBrush,
                        onColourBrush,
                        element.GetAttributeValue(OffLabelAttribute),
                        element.GetAttributeValue(OnLabelAttribute),
                        navigationPageId));
                }

                pc = new ParameterConfiguration(bitConfiguration.OrderBy(i => i.BitNumber));
            }
            else
            {
                // Set fake bit configuration depending on the length of the data type
                var bitConfiguration = new List<BitConfiguration>();
                // Bit count comes only from the data type suffix, case-insensitive: 16Bit gives
                // 16, 32Bit gives 32, and any other ending, such as 8Bit, gives 64.
                var numBits = parameterController.DataType.EndsWith("16Bit", StringComparison.OrdinalIgnoreCase) ? 16 :
                    parameterController.DataType.EndsWith("32Bit", StringComparison.OrdinalIgnoreCase) ? 32 : 64;
                for (var i = 0; i < numBits; i++)
                {
                    bitConfiguration.Add(new BitConfiguration(i));
                }

                pc = new ParameterConfiguration(bitConfiguration);
                // Writing the defaults stores them on the model and raises BitConfigurationSaved,
                // so later calls read them through the XML branch unless the cache branch applies.
                this.SetBitOptionsValue(parameterController, pc);
            }

            return pc;
        }

        /// <summary>
        /// Clears the cache at once; the file itself is read later on the dispatcher.
        /// </summary>
        public void RefreshBitConfigurations()
        {
            this.ProcessConfigurationFile();
        }

        /// <summary>
        /// Does not reprocess, so the cache keeps the old file's entries until a reprocess runs.
        /// </summary>
        public void SetBitConfigurationFilePath(string bitConfigurationFolderLocation)
        {
            this.configurationService.WriteValue("Plugins", Resources.PluginDescription, BitConfigurationFile,
                bitConfigurationFolderLocation, false);
            this.bitConfigurationFilePath = bitConfigurationFolderLocation;
        }

        /// <summary>
        /// Replaces the whole BitOptions string on the controller with one Bit element per bit.
        /// Colours are written as the brush's string form, which GetBitOptionsValue parses back
        /// with ColorTranslator.FromHtml. XAttribute refuses a null value, so caption and labels
        /// need values here.
        /// </summary>
        public void SetBitOptionsValue(IParameterController parameterController, ParameterConfiguration parameterConfiguration)
        {
            var bitOptionsClean = new List<XElement>();
            foreach (var element in parameterConfiguration.BitConfig)
            {
                var attributes = new[]
                {
                    new XAttribute(NumberAttribute, element.BitNumber),
                    new XAttribute(ActiveAttribute, element.Active),
                    new XAttribute(CaptionAttribute, element.Caption),
                    new XAttribute(OffColourAttribute, element.ColourOff),
                    new XAttribute(OnColourAttribute, element.ColourOn),
                    new XAttribute(OffLabelAttribute, element.LabelOff),
                    new XAttribute(OnLabelAttribute, element.LabelOn),
                    new XAttribute(NavigationPageIdAttribute, element.NavigationPageId)
                };
                bitOptionsClean.Add(new XElement(BitElement, attributes));
            }
            var myXElement = new XElement(BitOptionsElement, bitOptionsClean);
            parameterController.SetValue(BitOptionsElement, myXElement.ToString());
            this.BitConfigurationSaved?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// A cancelled or empty dialog choice writes nothing, and only the first controller with a
        /// given non-null name is exported. GetBitOptionsValue may write default options to models
        /// that have none, so exporting can change models and raise BitConfigurationSaved.
        /// </summary>
        public void WriteBitConfigToConfigFile(IEnumerable<IParameterController> parameterControllers)
        {
            try
            {
                var filePath = this.dialogProvider.ShowSaveFileDialog(Resources.BitDisplayConfigFilter);

                if (String.IsNullOrEmpty(filePath))
                {
                    return;
                }

                List<string> bitConfigList = new List<string>();
                List<string> parameterNames = new List<string>(); ;

                foreach (var controller in parameterControllers.Where(s => s.Name != null))
                {
                    if (!parameterNames.Contains(controller.Name))
                    {
                        bitConfigList.Add(this.CreateExportLine(controller.Name, this.GetBitOptionsValue(controller, out _)));
                    }
                    parameterNames.Add(controller.Name);
                }

                // Overwrites any existing file. Only IO and access errors become a status message;
                // others, such as XmlException from a model's XML, leave the method.
                File.WriteAllLines(filePath, bitConfigList);
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
            {
                this.signalBus.SendStatusMessage(@"Error saving Bit Config File : " + e.Message, StatusMessageState.Error);
            }
        }

        /// <summary>
        /// Copies navigation page ids from the model's XML onto bits with matching numbers, since
        /// the file never carries them. Bits the XML lacks keep their current id, XML bits with no
        /// match are ignored, and an unreadable id sets Guid.Empty.
        /// </summary>
        private void ApplyNavigationPageIdFromModel(ParameterModel parameterModel, ParameterConfiguration configuration)
        {
            if (parameterModel.TryGetValue(BitOptionsElement, out string bitOptionsString) && bitOptionsString != null)
            {
                var parsedXml = XElement.Parse(bitOptionsString);
                foreach (var xmlBit in parsedXml.Descendants())
                {
                    if (!Guid.TryParse(xmlBit.GetAttributeValue(NavigationPageIdAttribute), out Guid navPageId))
                        navPageId = Guid.Empty;

                    var bitNumber = Convert.ToInt32(xmlBit.GetAttributeValue(NumberAttribute));
                    var bit = configuration.BitConfig.FirstOrDefault(b => b.BitNumber == bitNumber);
                    if (bit != null)
                        bit.NavigationPageId = navPageId;
                }
            }
        }

        /// <summary>
        /// Builds the name, then seven fields per bit in the reader's order, then a trailing comma.
        /// E.g. one active bit 0 captioned Run, off colour black, on colour red, empty labels gives
        /// Pump,0,1,Run,0,255,Run,Run, because empty labels fall back to the caption.
        /// </summary>
        private string CreateExportLine(string parameterName, ParameterConfiguration parameterConfiguration)
        {
            var exportLine = parameterName;

            foreach (var configLine in parameterConfiguration.BitConfig)
            {
                exportLine += $",{configLine.BitNumber}";
                exportLine += $",{(configLine.Active ? 1 : 0)}";
                exportLine += $",{ToExportField(configLine.Caption)}";
                exportLine += $",{this.ConvertToFileColor(configLine.ColourOff)}";
                exportLine += $",{this.ConvertToFileColor(configLine.ColourOn)}";
                exportLine += $",{ToExportField(String.IsNullOrEmpty(configLine.LabelOff) ? configLine.Caption : configLine.LabelOff)}";
                exportLine += $",{ToExportField(String.IsNullOrEmpty(configLine.LabelOn) ? configLine.Caption : configLine.LabelOn)}";
            }

            exportLine += @",";
            return exportLine;
        }

        /// <summary>
        /// Null passes through unchanged, and interpolation then writes it as an empty field.
        /// </summary>
        private static string ToExportField(string value)
        {
            // Text holding a comma or a quote is written in quotes with its quotes doubled, which
            // the reader takes back as one field.
            return value != null && value.IndexOfAny(new[] { ',', '"' }) >= 0 ? "\"" + value.Replace("\"", "\"\"") + "\"" : value;
        }

        /// <summary>
        /// Reverses ConvertToFileColor: the decimal value becomes hex padded to an even length,
        /// read from the right as red, then green, then blue, so a shorter value means the high
        /// bytes were zero. E.g. 13330 is hex 3412, giving green 0x34 and red 0x12. Any parse
        /// failure is rethrown as ArgumentException, which drops the whole file line.
        /// </summary>
        private SolidColorBrush ConvertToMediaColor(string fileColor)
        {
            if (fileColor == @"0")
            {
                return AtlasColors.Transparent.ToSolidColorBrush();
            }

            try
            {
                byte red = 0;
                byte green = 0;
                byte blue = 0;

                var value = int.Parse(fileColor);
                string hexValue = value.ToString("X");
                if (hexValue.Length % 2 != 0)
                {
                    hexValue = "0" + hexValue;
                }

                switch (hexValue.Length)
                {
                    case 2:
                        red = byte.Parse(hexValue, NumberStyles.HexNumber);
                        break;
                    case 4:
                        green = byte.Parse(hexValue.Substring(0, 2), NumberStyles.HexNumber);
                        red = byte.Parse(hexValue.Substring(2, 2), NumberStyles.HexNumber);
                        break;
                    default:
                        blue = byte.Parse(hexValue.Substring(0, 2), NumberStyles.HexNumber);
                        green = byte.Parse(hexValue.Substring(2, 2), NumberStyles.HexNumber);
                        red = byte.Parse(hexValue.Substring(4, 2), NumberStyles.HexNumber);
                        break;
                }

                return new SolidColorBrush(System.Windows.Media.Color.FromArgb(255, red, green, blue));
            }
            catch (Exception e)
            {
                throw new System.ArgumentException($"Invalid color specified - {fileColor} with error {e}");
            }
        }

        /// <summary>
        /// Any configuration save, not only a change to the path, clears and reloads the cache.
        /// </summary>
        private void OnConfigurationSaved(object sender, EventArgs e)
        {
            this.ProcessConfigurationFile();
        }

        /// <summary>
        /// A non-zero access code logs and returns before any line is read and without raising
        /// BitConfigurationSaved. Each line has its own try, so a bad line is logged and dropped
        /// while the rest load.
        /// </summary>
        private void ProcessA9ConfigurationFile(string fileToProcess)
        {
            var accessResult = this.fileSystemProvider.CanAccessFileInReadOnlyMode(fileToProcess);
            if (accessResult != 0)
            {
                this.logger.Error("Bit Display: Error reading config file " + fileToProcess + ", file access error code is " + accessResult);
                return;
            }

            string[] configFileLines = this.fileSystemProvider.ReadAllLinesInFile(fileToProcess);

            foreach (var thisLine in configFileLines)
            {
                try
                {
                    // Split on commas; a field in quotes may hold commas, and a doubled quote in it
                    // reads as one.
                    string[] configElements;
                    using (var parser = new TextFieldParser(new StringReader(thisLine)) { Delimiters = new[] { "," }, HasFieldsEnclosedInQuotes = true, TrimWhiteSpace = false })
                    {
                        // A line with no data yields null, read as no fields so the line is
                        // skipped; a malformed quoted field throws and drops the line.
                        configElements = parser.ReadFields() ?? new string[0];
                    }

                    var parameterName = String.Empty;
                    if (configElements.Length != 0)
                    {
                        parameterName = configElements[0];
                    }

                    if (parameterName.Length <= 0)
                    {
                        continue;
                    }

                    var configuration = new List<BitConfiguration>();

                    var index = 1;
                    // Runs while a full group of seven fields from index remains, i.e. while index
                    // + 6 is in range. A written line of n bits has 7n + 2 fields (name, groups,
                    // trailing empty), so groups start at 1, 8, 15 and the loop stops after the
                    // nth.
                    while (configElements.Length >= index + CsvItemsPerParameter - 1)
                    {
                        // An empty bit-number field skips its whole group.
                        if (String.IsNullOrEmpty(configElements[index]))
                        {
                            index += (CsvItemsPerParameter - 1);
                            continue;
                        }

                        var bitNumberStr = configElements[index];
                        // A bad number or active flag throws, which drops the whole line, not just
                        // this bit.
                        if (!Int32.TryParse(bitNumberStr, out int bitNumber))
                        {
                            throw new ArgumentException("Invalid bit number specified - " + bitNumberStr);
                        }

                        var isActiveStr = configElements[index + 1];
                        if (!Int32.TryParse(isActiveStr, out int activeVal))
                        {
                            throw new ArgumentException("Invalid bit number specified -  " + configElements[index + 1]);
                        }
                        // Any non-zero integer counts as active.
                        bool isActive = Convert.ToBoolean(activeVal);

                        // Caption at index + 2
                        var bitCaption = configElements[index + 2];

                        // OFF color at index + 3
                        var offColor = this.ConvertToMediaColor(configElements[index + 3]);

                        // ON color at index + 4
                        var onColor = this.ConvertToMediaColor(configElements[index + 4]);

                        // OFF label at index + 5
                        var offLabel = configElements[index + 5];

                        // ON label at index + 6
                        var onLabel = configElements[index + 6];

                        // The file carries no navigation page id; GetBitOptionsValue fills it from
                        // the model later.
                        Guid navPageIdValue = Guid.Empty;

                        var bitConfig = new BitConfiguration(bitNumber, isActive, bitCaption, offColor, onColor, offLabel, onLabel, navPageIdValue);

                        // For a repeated bit number on one line the first group wins and later
                        // ones are logged; bits stay in file order, unsorted.
                        if (configuration.All(d => d.BitNumber != bitNumber))
                        {
                            configuration.Add(bitConfig);
                        }
                        else
                        {
                            this.logger.Error("Bit Display: Error processing file " + fileToProcess + ", configuration for " + parameterName + " bit " + bitNumber + " already exists.");
                        }

                        index += (CsvItemsPerParameter - 1);
                    }

                    var pc = new ParameterConfiguration(configuration);
                    // A repeated parameter name keeps the first line's configuration, and a name
                    // with no complete group still gets an empty one.
                    if (!this.processedConfigurationData.ContainsKey(parameterName))
                    {
                        this.processedConfigurationData.Add(parameterName, pc);
                    }
                    else
                    {
                        this.logger.Error("Bit Display: Error processing file " + fileToProcess + ", configuration for " + parameterName + " already exists.");
                    }
                }
                catch (Exception e)
                {
                    this.logger.Error("Bit Display: Error processing file " + fileToProcess + ", for line " + thisLine, e);
                }
            }

            // Raised even when some lines failed, so listeners pick up the new cache.
            this.BitConfigurationSaved?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Clears synchronously, then defers the read to the dispatcher; in between, lookups miss
        /// the cache and GetBitOptionsValue falls back to the model's XML. An empty path leaves the
        /// cache empty and raises nothing.
        /// </summary>
        private void ProcessConfigurationFile()
        {
            this.processedConfigurationData.Clear();

            if (String.IsNullOrEmpty(this.bitConfigurationFilePath))
            {
                return;
            }

            // The lambda reads the path field when it runs, so a path set after scheduling is the
            // one read.
            Scheduler.Schedule(this.schedulerProvider.Dispatcher, () => this.ProcessA9ConfigurationFile(this.bitConfigurationFilePath));
        }

        /// <summary>
        /// Registers an empty string as the default path, which ProcessConfigurationFile treats as
        /// no file.
        /// </summary>
        private void RegisterDefaultBitDisplayConfigurations()
        {
            this.configurationService.RegisterDefaultValue("Plugins", Resources.PluginDescription, BitConfigurationFile, String.Empty, false);
        }
    }
}
