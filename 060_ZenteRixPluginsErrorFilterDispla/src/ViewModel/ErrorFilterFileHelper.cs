/*
 * Writes a map of error group names to sets of error ids into an XML file, and reads such a file
 * back into the same shape. Export builds one ErrorFilterDefinitions root holding a single Display
 * element tagged with the filter identifier, then adds one Filter per group and one Errors element
 * per id, and reports the outcome as a status message. Import walks the same element path but
 * never reads the Identifier, and lets load failures reach the caller.
 */
using System;
using System.Collections.Generic;
using System.Xml;

using ZenteRix.Api.Core.Signals;
using ZenteRix.Api.Data.Filter;
using ZenteRix.Api.Extensions;
using ZenteRix.Api.Status;

namespace ZenteRix.Plugins.ErrorFilterDisplay.ViewModel
{
    internal static class ErrorFilterFileHelper
    {
        private const string ErrorFilterDefinitions = "ErrorFilterDefinitions";

        private const string DisplayNode = "Display";
        private const string DisplayIdentifier = "Identifier";

        private const string FilterNode = "Filter";
        private const string ErrorsNode = "Errors";
        private const string ErrorId = "ErrorId";
        private const string ErrorGroup = "ErrorGroup";

        /// <summary>
        /// For example, {"A": {"1", "2"}} with identifier G becomes a Display with Identifier G
        /// holding one Filter with ErrorGroup A and two Errors children with ErrorId 1 and 2.
        /// </summary>
        public static void ExportErrorFilter(string exportFileName,
                                             IReadOnlyDictionary<string, ISet<string>> errorFilters,
                                             ISignalBus signalBus,
                                             string filterIdentifier)
        {
            var doc = new XmlDocument();

            // The declaration is appended before the root, so it comes first in the document.
            doc.AppendChild(doc.CreateXmlDeclaration("1.0", "UTF-8", null));

            var root = doc.CreateElement(ErrorFilterDefinitions);

            var displayNode = doc.CreateElement(DisplayNode);
            var displayNameAttr = doc.CreateAttribute(DisplayIdentifier);

            displayNameAttr.Value = filterIdentifier;
            displayNode.SetAttributeNode(displayNameAttr);

            foreach(var errorFilter in errorFilters)
            {
                var filterNode = doc.CreateElement(FilterNode);
                var attr = doc.CreateAttribute(ErrorGroup);

                attr.Value = errorFilter.Key;
                filterNode.SetAttributeNode(attr);

                foreach(var value in errorFilter.Value)
                {
                    var errorNode = doc.CreateElement(ErrorsNode);
                    var errorAttr = doc.CreateAttribute(ErrorId);

                    errorAttr.Value = value;
                    errorNode.SetAttributeNode(errorAttr);
                    filterNode.AppendChild(errorNode);
                }

                displayNode.AppendChild(filterNode);
            }

            root.AppendChild(displayNode);

            // Only appending the root and saving sit inside the try. A failure there becomes an
            // error status message rather than an exception, and the success message is sent only
            // after Save completes.
            try
            {
                doc.AppendChild(root);
                doc.Save(exportFileName);
                signalBus.SendStatusMessage("Errors successfully exported to: " + exportFileName);
            }
            catch(Exception ex)
            {
                signalBus.SendStatusMessage("Error occurred saving error filters to " + exportFileName + " Generic error: " + ex.Message, StatusMessageState.Error);
            }
        }

        public static IReadOnlyDictionary<string, ISet<string>> ImportFile(string importFileName)
        {
            var doc = new XmlDocument();

            doc.Load(importFileName);

            var errorFilters = new Dictionary<string, ISet<string>>();

            // Selecting by name from the document matches the root only when it is named
            // ErrorFilterDefinitions; any other root yields no matches and an empty result.
            var errorFiltersNode = doc.SelectNodes(ErrorFilterDefinitions);

            if(errorFiltersNode != null)
            {
                foreach(var display in errorFiltersNode)
                {
                    var filtersNode = ((XmlNode)display).SelectNodes(DisplayNode);

                    if(filtersNode != null)
                    {
                        foreach(var filter in filtersNode)
                        {
                            var errorsNodes = ((XmlNode)filter).SelectNodes(FilterNode);

                            if(errorsNodes != null)
                            {
                                foreach(XmlNode errorFilter in errorsNodes)
                                {
                                    // Each Filter gets its own set, and repeated ids within it
                                    // collapse into one.
                                    var errors = new HashSet<string>();
                                    var errorNode = errorFilter.SelectNodes(ErrorsNode);

                                    if(errorNode != null)
                                    {
                                        foreach(XmlNode error in errorNode)
                                        {
                                            if(error?.Attributes != null)
                                            {
                                                errors.Add(error.Attributes[ErrorId].Value);
                                            }
                                        }

                                        // A Filter without Errors children still gives an entry
                                        // with an empty set. Group names must be unique across the
                                        // whole file, because Dictionary.Add throws on a repeated
                                        // key, even when the repeat sits under a second Display.
                                        if(errorFilter.Attributes != null)
                                        {
                                            errorFilters.Add(errorFilter.Attributes[ErrorGroup].Value, errors);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            return errorFilters;
        }
    }
}
