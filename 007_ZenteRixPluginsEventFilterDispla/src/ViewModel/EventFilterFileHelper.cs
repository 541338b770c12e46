/*
 * Converts event filter groups to and from an XML file. Export writes a root
 * EventFilterDefinitions element holding one Display element, which carries the filter identifier.
 * Inside it, each dictionary key becomes a Filter element with an EventGroup attribute, and each
 * event name in that key's set becomes an Events element with a FilterItemName attribute. Import
 * walks the same element path back into a dictionary of group to event-name set. It does not read
 * the Display Identifier, and it merges the Filter elements of every Display into one dictionary.
 * Export reports its outcome on the signal bus. Import returns its result and lets load errors
 * propagate to the caller.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Xml;
using ZenteRix.Api.Core.Signals;
using ZenteRix.Api.Extensions;
using ZenteRix.Api.Signals;

namespace ZenteRix.Plugins.EventFilterDisplay.ViewModel
{
    internal static class EventFilterFileHelper
    {
        private const string EventFilterDefinitions = "EventFilterDefinitions";
        private const string DisplayNode = "Display";
        private const string DisplayIdentifier = "Identifier";
        private const string FilterNode = "Filter";
        private const string EventsNode = "Events";
        private const string EventId = "FilterItemName";
        private const string EventGroup = "EventGroup";

        /// <summary>
        /// For example, the input {"G1": {"a","b"}} with identifier "D" produces Display
        /// Identifier="D" containing Filter EventGroup="G1", which holds Events FilterItemName="a"
        /// and FilterItemName="b". The order of elements follows the dictionary's and set's
        /// enumeration order.
        /// </summary>
        public static void ExportEventFilter(string exportFileName, IReadOnlyDictionary<string,ISet<string>> eventFilters, ISignalBus signalBus, string filterIdentifier)
        {
            var xmlDoc = new XmlDocument();
            xmlDoc.AppendChild(xmlDoc.CreateXmlDeclaration("1.0", "UTF-8", null));

            var nodeOne = xmlDoc.CreateElement(EventFilterDefinitions);
            var nodeOneAttr1 = xmlDoc.CreateElement(DisplayNode);
            var identifierAttribute = xmlDoc.CreateAttribute(DisplayIdentifier);
            identifierAttribute.Value = filterIdentifier;
            nodeOneAttr1.SetAttributeNode(identifierAttribute);

            foreach(var grouping in eventFilters)
            {
                var nodeTwo = xmlDoc.CreateElement(FilterNode);
                var eventGroupAttr = xmlDoc.CreateAttribute(EventGroup);
                eventGroupAttr.Value = grouping.Key;
                nodeTwo.SetAttributeNode(eventGroupAttr);
                foreach(var eventGroup in grouping.Value)
                {
                    var nodeThree = xmlDoc.CreateElement(EventsNode);
                    var eventFilterItemNameAttr = xmlDoc.CreateAttribute(EventId);
                    eventFilterItemNameAttr.Value = eventGroup;
                    nodeThree.SetAttributeNode(eventFilterItemNameAttr);
                    nodeTwo.AppendChild(nodeThree);
                }
                nodeOneAttr1.AppendChild(nodeTwo);
            }

            nodeOne.AppendChild(nodeOneAttr1);

            // Only appending the root and saving are guarded. A failure here, such as an I/O error
            // on save, is reported as an error status message and not thrown, so callers cannot
            // detect it from the return.
            try
            {
                xmlDoc.AppendChild(nodeOne);
                xmlDoc.Save(exportFileName);
                signalBus.SendStatusMessage($"Events successfully exported to: {exportFileName}");
            }
            catch (System.Exception ex)
            {
                signalBus.SendStatusMessage($"Error occurred saving events to {exportFileName} Generic error: {ex.Message}", ZenteRix.Api.Status.StatusMessageState.Error);
            }
        }

        [SuppressMessage("Major Code Smell", "S2201:Return values should not be ignored when they contain the operation status code", Justification = "<Pending>", MessageId = "System.Xml.XmlNodeList.System.Collections.IEnumerable.GetEnumerator")]
        public static IReadOnlyDictionary<string, ISet<string>> ImportFile(string importFileName)
        {
            var xmlDoc = new XmlDocument();
            xmlDoc.Load(importFileName);
            var eventFilters = new Dictionary<string, ISet<string>>();
            var eventFilterDefinitions = xmlDoc.SelectNodes(EventFilterDefinitions);
            if (eventFilterDefinitions is not null)
            {
                foreach(XmlNode eventFilterNode in eventFilterDefinitions)
                {
                    var displayNodes = eventFilterNode.SelectNodes(DisplayNode);
                    if (displayNodes is not null)
                    {
                        foreach (XmlNode displayNode in displayNodes)
                        {
                            var filterNodes = displayNode.SelectNodes(FilterNode);
                            if (filterNodes is not null)
                            {
                                foreach (XmlNode filterNode in filterNodes)
                                {
                                    // Each Filter element gets its own set, so a repeated event
                                    // name within one filter collapses to a single entry.
                                    var filterNodeEventsHashSet = new HashSet<string>();
                                    var eventsListNodes = filterNode.SelectNodes(EventsNode);
                                    if (eventsListNodes is not null)
                                    {
                                        foreach (XmlNode eventsNode in eventsListNodes)
                                        {
                                            if (eventsNode?.Attributes is not null)
                                            {
                                                // An Events element without a FilterItemName
                                                // attribute makes the attribute indexer return null,
                                                // and reading Value then throws
                                                // NullReferenceException.
                                                filterNodeEventsHashSet.Add(eventsNode.Attributes[EventId].Value);
                                            }
                                        }
                                        if (filterNode.Attributes is not null)
                                        {
                                            // Dictionary.Add throws ArgumentException when two
                                            // Filter elements, even under different Display
                                            // elements, share an EventGroup value. A Filter with
                                            // no Events children is still added, with an empty
                                            // set.
                                            eventFilters.Add(filterNode.Attributes[EventGroup].Value, filterNodeEventsHashSet);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            return eventFilters;
        }

    }
}
