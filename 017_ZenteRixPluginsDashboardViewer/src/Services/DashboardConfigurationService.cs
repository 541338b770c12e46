/*
 * Reads a dashboard XML configuration file into model objects and writes a few edited values back
 * into the same file. LoadConfiguration parses the file with XDocument and searches the whole
 * document for five sections. It passes each section found to a Process*Elements method, which
 * reads child text through GetNodeByName and converts it through the ParseXml overloads, with a
 * fallback value for missing or unparseable text. A missing section is only logged, and the
 * matching property is left unassigned. SaveConfiguration reloads the file as an XmlDocument,
 * overwrites a subset of Options values and per-column settings in place, and saves over the
 * original.
 */
using ZenteRix.Api;
using ZenteRix.Api.Core.Diagnostics;
using ZenteRix.Api.Core.Extensions;
using ZenteRix.Api.Core.Signals;
using ZenteRix.Api.Extensions;
using ZenteRix.Plugins.Dashboard.Viewer.Interfaces;
using ZenteRix.Plugins.Dashboard.Viewer.Interfaces.Models;
using ZenteRix.Plugins.Dashboard.Viewer.Interfaces.Services;
using ZenteRix.Plugins.Dashboard.Viewer.Interfaces.ViewModels;
using ZenteRix.Plugins.Dashboard.Viewer.Models;
using ZenteRix.Plugins.Dashboard.Viewer.Properties;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Linq;

namespace ZenteRix.Plugins.Dashboard.Viewer.Services
{
    internal sealed class DashboardConfigurationService : IDashboardConfigurationService
    {
        /// <summary>
        /// The load path uses this for both the existence check and opening the file. The save path
        /// uses it only for the existence check, then reads and writes the path directly through
        /// XmlDocument.
        /// </summary>
        private readonly IFileSystemProvider fileSystemProvider;

        private readonly ILogger logger;

        /// <summary>
        /// Used only to tell the user that a configuration file could not be found when loading.
        /// </summary>
        private readonly ISignalBus signalBus;

        public DashboardConfigurationService(ILogger logger, IFileSystemProvider fileSystemProvider, ISignalBus signalBus)
        {
            this.logger = logger;
            this.fileSystemProvider = fileSystemProvider;
            this.signalBus = signalBus;
        }

        /// <summary>
        /// Returns null only when the file does not exist, after sending an error status. Otherwise
        /// it returns a configuration object even when every section is missing. XML parse errors
        /// are not caught and propagate to the caller.
        /// </summary>
        public IDashboardConfiguration LoadConfiguration(string path)
        {
            if (!fileSystemProvider.FileExists(path))
            {
                signalBus.SendStatusMessage(string.Format(Resources.MessageFailedToFindConfigurationFile, path), Api.Status.StatusMessageState.Error);
                return null;
            }

            var dashboardConfiguration = new DashboardConfiguration();

            // FileShare.ReadWrite lets the file be opened while another handle has it open for
            // writing. The stream is disposed as soon as parsing finishes, so the sections below
            // work only on the in-memory document.
            using (var stream = fileSystemProvider.OpenFile(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                // The provider must return a FileStream for this cast to succeed; any other Stream
                // type throws InvalidCastException here.
                var document = XDocument.Load((FileStream)stream);

                // Descendants matches Options elements at any depth. Options, Display and
                // RunMonitor use only the first match, while Servers and Pages take the children
                // of every match.
                var optionsElements = document.Descendants("Options").ToList();
                if (optionsElements.Any())
                {
                    dashboardConfiguration.Options = ProcessOptionsElements(optionsElements);
                }
                else
                {
                    logger.Warning("Options element missing from dashboard configuration file.");
                }

                var displayElements = document.Descendants("Display").ToList();
                if (displayElements.Any())
                {
                    dashboardConfiguration.Display = ProcessDisplayElements(displayElements);
                }
                else
                {
                    logger.Warning("Display element missing from dashboard configuration file.");
                }

                var runMonitorElements = document.Descendants("RunMonitor").ToList();
                if (runMonitorElements.Any())
                {
                    dashboardConfiguration.RunMonitor = ProcessRunMonitorElements(runMonitorElements);
                }
                else
                {
                    logger.Warning("RunMonitor element missing from dashboard configuration file.");
                }

                var serverElements = document.Descendants("Servers").ToList();
                if (serverElements.Any())
                {
                    dashboardConfiguration.Servers = ProcessServerElements(serverElements);
                }
                else
                {
                    logger.Warning("Servers element missing from dashboard configuration file.");
                }

                var pageElements = document.Descendants("Pages").ToList();
                if (pageElements.Any())
                {
                    dashboardConfiguration.Pages = ProcessPageElements(pageElements);
                }
                else
                {
                    logger.Warning("Pages element missing from dashboard configuration file.");
                }
            }

            return dashboardConfiguration;
        }

        /// <summary>
        /// Never creates a new file: if the path is missing, a warning is logged and nothing is
        /// written. Content that ProcessConfigForSaving does not touch is kept as loaded, because
        /// the existing file is edited rather than regenerated.
        /// </summary>
        public void SaveConfiguration(string path, IDashboardConfiguration dashboardConfiguration, IList<IPageViewModel> pageViewModels)
        {
            if (!fileSystemProvider.FileExists(path))
            {
                logger.Warning("Dashboard configuration not saved because it does not exist.");
                return;
            }

            logger.Information("Saving dashboard configuration to {0}", path);

            var document = new XmlDocument();
            // The whole file is read into memory, and Save below overwrites it completely.
            document.Load(path);

            ProcessConfigForSaving(document, dashboardConfiguration, pageViewModels);

            document.Save(path);
            logger.Trace("Dashboard configuration saved.");
        }

        /// <summary>
        /// Looks only at a direct child with exactly this (case-sensitive) name. It removes every
        /// CR and LF anywhere in the text, then trims, so "\r\n  Red\r\n" becomes "Red". A missing
        /// node gives an empty string rather than null, which the ParseXml overloads rely on. When
        /// an exception is caught, it is logged as an error and then also reaches the warning and
        /// the empty result.
        /// </summary>
        private string GetNodeByName(XContainer element, string nodeName)
        {
            try
            {
                var node = element.Element(nodeName);
                if (node != null)
                {
                    return node.Value.Replace("\r", string.Empty).Replace("\n", string.Empty).Trim();
                }
            }
            catch (Exception ex)
            {
                logger.Error($"Could not find Xml Node [{nodeName}] in Xml: {ex.Message}", ex);
            }

            logger.Warning("Could not find Xml Node [{0}] in Xml", nodeName);
            return string.Empty;
        }

        /// <summary>
        /// Empty input and text that int.TryParse rejects both yield defaultValue. For example,
        /// "abc" with default 10 gives 10. The parse uses the current culture. The input must be
        /// non-null, which GetNodeByName guarantees.
        /// </summary>
        private static int ParseXml(string input, int defaultValue)
        {
            var output = defaultValue;

            if (input.Length == 0)
            {
                return output;
            }

            if (int.TryParse(input, out var intOutput))
            {
                output = intOutput;
            }

            return output;
        }

        /// <summary>
        /// bool.TryParse accepts "true" or "false" in any letter case, and the exact string "Yes"
        /// also maps to true. Anything else falls back to defaultValue: "yes", "1" and "No" all
        /// return the default rather than a parsed value, so "No" with default true gives true.
        /// </summary>
        private static bool ParseXml(string input, bool defaultValue)
        {
            var output = defaultValue;

            if (string.IsNullOrWhiteSpace(input))
            {
                return output;
            }

            if (bool.TryParse(input, out var boolOutput))
            {
                output = boolOutput;
            }
            else if (input == "Yes")
            {
                output = true;
            }

            return output;
        }

        /// <summary>
        /// Uses the invariant culture with NumberStyles.Any, so "1,234.5" parses as 1234.5 on any
        /// machine. This matches the invariant formatting used when saving width and
        /// valuemultiplier.
        /// </summary>
        private static double ParseXml(string input, double defaultValue)
        {
            var output = defaultValue;

            if (input.Length == 0)
            {
                return output;
            }

            if (double.TryParse(input, NumberStyles.Any, CultureInfo.InvariantCulture, out var doubleOutput))
            {
                output = doubleOutput;
            }

            return output;
        }

        /// <summary>
        /// Iterates the children of each top-level document node, which in practice means the
        /// children of the root element. Unlike loading, only Options and Pages sitting directly
        /// under the root are updated. Only five Options values are written back; the timeouts and
        /// DriverInitials in the file stay unchanged.
        /// </summary>
        private void ProcessConfigForSaving(XmlDocument document, IDashboardConfiguration dashboardConfiguration, IList<IPageViewModel> pageViewModels)
        {
            foreach (var childNode in document.ChildNodes.Cast<XmlNode>().SelectMany(rootNode => rootNode.Cast<XmlNode>()))
            {
                if (childNode.Name == "Options")
                {
                    // Values go through ToString, so booleans are written as "True" or "False",
                    // which bool.TryParse reads back when loading.
                    ProcessNodeForSave(document, childNode, "LockGrids", dashboardConfiguration.Options.LockGrids);
                    ProcessNodeForSave(document, childNode, "LockGridsParameter", dashboardConfiguration.Options.LockGridsParameter);
                    ProcessNodeForSave(document, childNode, "LockGridsMaxSessions", dashboardConfiguration.Options.LockGridsMaxSessions);
                    ProcessNodeForSave(document, childNode, "SortGridTimerInterval", dashboardConfiguration.Options.SortGridTimerInterval);
                    ProcessNodeForSave(document, childNode, "SelectedPage", dashboardConfiguration.Options.SelectedPage);
                }

                if (childNode.Name == "Pages")
                {
                    foreach (XmlNode pageNode in childNode.ChildNodes)
                    {
                        // Page element names hold underscores where view-model names have spaces,
                        // mirroring the load path: a page named "Lap Times" matches the element
                        // Lap_Times. With duplicate names, the first view model wins.
                        var pageViewModel = pageViewModels.FirstOrDefault(x => x.Name.Replace(" ", "_") == pageNode.Name);

                        if (pageViewModel != null)
                        {
                            // Every direct child of the page element is tried as a parameter
                            // entry. Entries without both name and displayname children are
                            // skipped. A column must match on both identifier and display name.
                            foreach (XmlNode parameterNode in pageNode.ChildNodes)
                            {
                                var nameNode = parameterNode.SelectSingleNode("name");
                                if (nameNode != null)
                                {
                                    var displayNameNode = parameterNode.SelectSingleNode("displayname");
                                    if (displayNameNode != null)
                                    {
                                        // Comparison uses the raw InnerText, which is not trimmed
                                        // as GetNodeByName trims on load, so a value with
                                        // surrounding whitespace or line breaks finds no column.
                                        var columnDefinition = pageViewModel.ParameterColumns.Where(x => x.Parameter.ParameterIdentifier == nameNode.InnerText).FirstOrDefault(x => x.Parameter.DisplayName == displayNameNode.InnerText);
                                        if (columnDefinition != null)
                                        {
                                            var widthNode = parameterNode.SelectSingleNode("width");
                                            // Missing child elements are created and appended at
                                            // the end of the parameter entry, so saving also adds
                                            // them to entries that never had them.
                                            if (widthNode == null)
                                            {
                                                widthNode = document.CreateElement("width");
                                                parameterNode.AppendChild(widthNode);
                                            }

                                            // Formatted with the invariant culture so the double
                                            // ParseXml overload reads the same value back
                                            // regardless of the machine's culture.
                                            widthNode.InnerText = columnDefinition.Parameter.Width.ToString(CultureInfo.InvariantCulture);

                                            var showTooltipNode = parameterNode.SelectSingleNode("showtooltip");
                                            if (showTooltipNode == null)
                                            {
                                                showTooltipNode = document.CreateElement("showtooltip");
                                                parameterNode.AppendChild(showTooltipNode);
                                            }

                                            showTooltipNode.InnerText = columnDefinition.Parameter.ShowTooltip.ToString();

                                            var valueMultiplierNode = parameterNode.SelectSingleNode("valuemultiplier");
                                            if (valueMultiplierNode == null)
                                            {
                                                valueMultiplierNode = document.CreateElement("valuemultiplier");
                                                parameterNode.AppendChild(valueMultiplierNode);
                                            }

                                            valueMultiplierNode.InnerText = columnDefinition.Parameter.ValueMultiplier.ToString(CultureInfo.InvariantCulture);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Only the first Display element is read. Missing colour entries stay as empty strings,
        /// and a missing or unparseable fontSize becomes 10.
        /// </summary>
        private IDashboardDisplay ProcessDisplayElements(IEnumerable<XElement> displayElements)
        {
            var displayElement = displayElements.FirstOrDefault();

            var output = new DashboardDisplay
                         {
                             // Colours
                             AlternateRowColor = GetNodeByName(displayElement, "altrowcolor"),
                             RowColor = GetNodeByName(displayElement, "rowcolor"),
                             SelectedRowColor = GetNodeByName(displayElement, "selectedcolor"),
                             FontName = GetNodeByName(displayElement, "fontName"),
                             FontSize = ParseXml(GetNodeByName(displayElement, "fontSize"), 10),
                         };

            // Covers both a missing fontName element and one holding only whitespace.
            if (string.IsNullOrWhiteSpace(output.FontName))
            {
                output.FontName = "Segoe UI";
            }

            return output;
        }

        /// <summary>
        /// Finds the first direct child with this name through an XPath lookup, creating and
        /// appending one if absent, then replaces its text. The value must be non-null because
        /// ToString is called on it.
        /// </summary>
        private void ProcessNodeForSave<T>(XmlDocument document, XmlNode parentNode, string elementName, T value)
        {
            var element = parentNode.SelectSingleNode(elementName);
            if (element == null)
            {
                element = document.CreateElement(elementName);
                parentNode.AppendChild(element);
            }

            element.InnerText = value.ToString();
        }

        /// <summary>
        /// Only the first Options element is read. The fallbacks are 10 and 5 for the two timeouts,
        /// 26 for LockGridsMaxSessions and 1 for SortGridTimerInterval, and LockGrids defaults to
        /// false. SelectedPage and DriverInitials are left empty when absent. DriverInitials is
        /// read from the DriverInitialsParameter element.
        /// </summary>
        private IDashboardOptions ProcessOptionsElements(IEnumerable<XElement> optionsElements)
        {
            var optionsElement = optionsElements.FirstOrDefault();

            var output = new DashboardOptions
                         {
                             // Forgotten Closed Session Display Timeout
                             ClosedSessionDisplayTimeout = ParseXml(GetNodeByName(optionsElement, "ClosedSessionDisplayTimeout"), 10),

                             // Live Session Display Timeout
                             LiveSessionLastUpdateDisplayTimeout = ParseXml(GetNodeByName(optionsElement, "LiveSessionLastUpdateDisplayTimeout"), 5),

                             // Row Lock
                             LockGrids = ParseXml(GetNodeByName(optionsElement, "LockGrids"), false),
                             LockGridsParameter = GetNodeByName(optionsElement, "LockGridsParameter"),
                             LockGridsMaxSessions = ParseXml(GetNodeByName(optionsElement, "LockGridsMaxSessions"), 26),

                             // Sorting
                             SortGridTimerInterval = ParseXml(GetNodeByName(optionsElement, "SortGridTimerInterval"), 1),

                             // Page 
                             SelectedPage = GetNodeByName(optionsElement, "SelectedPage"),

                             // Driver Initials
                             DriverInitials = GetNodeByName(optionsElement, "DriverInitialsParameter"),
                         };

            // An empty or whitespace LockGridsParameter is replaced with a fixed identifier, so
            // later code always receives a non-empty value.
            if (string.IsNullOrWhiteSpace(output.LockGridsParameter))
            {
                output.LockGridsParameter = "NFOMRacingNo:chassis";
            }

            return output;
        }

        /// <summary>
        /// Each direct child element of each Pages element becomes one page, whatever its element
        /// name, and underscores in that name become spaces. Parameter entries are any descendant
        /// elements named "parameter", at any depth below the page.
        /// </summary>
        private IEnumerable<IDashboardPage> ProcessPageElements(IEnumerable<XElement> pageElements)
        {
            var output = new List<IDashboardPage>();

            foreach (var pageElement in pageElements.Elements())
            {
                var dashboardPage = new DashboardPage
                                    {
                                        Name = pageElement.Name.LocalName.Replace("_", " ")
                                    };

                var dashboardParameters = new List<IDashboardParameter>();

                foreach (var parameterElement in pageElement.Descendants("parameter"))
                {
                    // Key is a fresh Guid on every load, so keys never carry over between loads.
                    // NaN marks an unset threshold. Icon indexes default to -1, which lies outside
                    // the range DashboardIconService accepts, so it returns null for them. Width
                    // defaults to 65 and ValueMultiplier to 0.
                    var dashboardParameter = new DashboardParameter
                                             {
                                                 Key = Guid.NewGuid(),
                                                 Identifier = GetNodeByName(parameterElement, "name"),
                                                 Width = ParseXml(GetNodeByName(parameterElement, "width"), 65d),
                                                 DisplayName = GetNodeByName(parameterElement, "displayname"),
                                                 UseConversion = ParseXml(GetNodeByName(parameterElement, "useconversion"), false),
                                                 Units = GetNodeByName(parameterElement, "units"),
                                                 DecimalPlaces = ParseXml(GetNodeByName(parameterElement, "decimalplaces"), 0),
                                                 MaxWarnValue = ParseXml(GetNodeByName(parameterElement, "maxwarning"), double.NaN),
                                                 MaxInRangeValue = ParseXml(GetNodeByName(parameterElement, "maxinrange"), double.NaN),
                                                 MinWarnValue = ParseXml(GetNodeByName(parameterElement, "minwarning"), double.NaN),
                                                 MinInRangeValue = ParseXml(GetNodeByName(parameterElement, "mininrange"), double.NaN),
                                                 DisplayHex = ParseXml(GetNodeByName(parameterElement, "displayhex"), false),
                                                 DisplayBinary = ParseXml(GetNodeByName(parameterElement, "displaybinary"), false),
                                                 InRangeColor = GetNodeByName(parameterElement, "inrangecolor"),
                                                 MinWarnColor = GetNodeByName(parameterElement, "minwarningcolor"),
                                                 MaxWarnColor = GetNodeByName(parameterElement, "maxwarningcolor"),
                                                 MinErrorColor = GetNodeByName(parameterElement, "minerrorcolor"),
                                                 MaxErrorColor = GetNodeByName(parameterElement, "maxerrorcolor"),
                                                 InRangeIconIndex = ParseXml(GetNodeByName(parameterElement, "inrangeiconindex"), -1),
                                                 MinWarnIconIndex = ParseXml(GetNodeByName(parameterElement, "minwarningiconindex"), -1),
                                                 MaxWarnIconIndex = ParseXml(GetNodeByName(parameterElement, "maxwarningiconindex"), -1),
                                                 MinErrorIconIndex = ParseXml(GetNodeByName(parameterElement, "minerroriconindex"), -1),
                                                 MaxErrorIconIndex = ParseXml(GetNodeByName(parameterElement, "maxerroriconindex"), -1),
                                                 ConstIconIndex = ParseXml(GetNodeByName(parameterElement, "constanticonindex"), -1),
                                                 UpValueIconIndex = ParseXml(GetNodeByName(parameterElement, "newvalueupiconindex"), -1),
                                                 DownValueIconIndex = ParseXml(GetNodeByName(parameterElement, "newvaluedowniconindex"), -1),
                                                 DisplayAsDate = ParseXml(GetNodeByName(parameterElement, "displaydate"), false),
                                                 ParameterGreyOutTime = ParseXml(GetNodeByName(parameterElement, "GreyOutTime"), 0),
                                                 ShowTooltip = ParseXml(GetNodeByName(parameterElement, "showtooltip"), false),
                                                 ValueMultiplier = ParseXml(GetNodeByName(parameterElement, "valuemultiplier"), 0d)
                                             };

                    dashboardParameters.Add(dashboardParameter);
                }

                dashboardPage.Parameters = dashboardParameters;
                output.Add(dashboardPage);
            }

            return output;
        }

        /// <summary>
        /// Only the first RunMonitor element is read. Port and every status icon index default to
        /// -1 when missing or unparseable.
        /// </summary>
        private IRunMonitorOptions ProcessRunMonitorElements(IEnumerable<XElement> runMonitorElements)
        {
            var runMonitorElement = runMonitorElements.FirstOrDefault();

            return new RunMonitorOptions
                            {
                                IPAddress = GetNodeByName(runMonitorElement, "IPAddress"),
                                Port = ParseXml(GetNodeByName(runMonitorElement, "Port"), -1),
                                StatusParameter = GetNodeByName(runMonitorElement, "StatusParameter"),
                                DriverParameter = GetNodeByName(runMonitorElement, "DriverParameter"),
                                CarParameter = GetNodeByName(runMonitorElement, "CarParameter"),
                                StatusNotEvaluatedIconIndex = ParseXml(GetNodeByName(runMonitorElement, "StatusNotEvaluatedIconIndex"), -1),
                                StatusInactiveIconIndex = ParseXml(GetNodeByName(runMonitorElement, "StatusInactiveIconIndex"), -1),
                                StatusActiveIconIndex = ParseXml(GetNodeByName(runMonitorElement, "StatusActiveIconIndex"), -1),
                                StatusPendingSessionIconIndex = ParseXml(GetNodeByName(runMonitorElement, "StatusPendingSessionIconIndex"), -1),
                                StatusOverdueSessionIconIndex = ParseXml(GetNodeByName(runMonitorElement, "StatusOverdueSessionIconIndex"), -1),
                                StatusMissingSessionIconIndex = ParseXml(GetNodeByName(runMonitorElement, "StatusMissingSessionIconIndex"), -1),
                                StatusUnknownPositionIconIndex = ParseXml(GetNodeByName(runMonitorElement, "StatusUnknownPositionIconIndex"), -1),
                                StatusSessionTimeOutOfSyncIconIndex = ParseXml(GetNodeByName(runMonitorElement, "StatusSessionTimeOutOfSyncIconIndex"), -1)
                            };
        }

        /// <summary>
        /// Each direct child of each Servers element becomes a server, whatever its element name. A
        /// missing Port becomes -1 and a missing Default becomes false.
        /// </summary>
        private IEnumerable<IDashboardServer> ProcessServerElements(IEnumerable<XElement> serverElements)
        {
            var output = new List<IDashboardServer>();

            foreach (var serverElement in serverElements.Elements())
            {
                var dashboardServer = new DashboardServer
                                      {
                                          Name = GetNodeByName(serverElement, "Name"),
                                          IPAddress = GetNodeByName(serverElement, "IPAddress"),
                                          Port = ParseXml(GetNodeByName(serverElement, "Port"), -1),
                                          Default = ParseXml(GetNodeByName(serverElement, "Default"), false)
                                      };

                // Concatenated with no separator: Name "A", IPAddress "host" and Port 80 give
                // "Ahost80", and a missing port contributes "-1".
                dashboardServer.UniqueName = dashboardServer.Name + dashboardServer.IPAddress + dashboardServer.Port;

                output.Add(dashboardServer);
            }

            return output;
        }
    }
}
