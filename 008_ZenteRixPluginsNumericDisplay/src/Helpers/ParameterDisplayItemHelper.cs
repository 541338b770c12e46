using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows.Media;
using ZenteRix.Api.Data.Parameters;
using ZenteRix.Api.Presentation.ViewModels;
using ZenteRix.Plugins.NumericDisplay.Interfaces;
using ZenteRix.Plugins.NumericDisplay.Models;
using static ZenteRix.Plugins.NumericDisplay.Models.StructHelper;

namespace ZenteRix.Plugins.NumericDisplay.Helpers
{
    /// <summary>
    /// Owns one row per parameter instance keyed by instance identifier, and tracks the widest
    /// name, description, value and units among them so the view can size its columns. Rows are
    /// written back into the dictionary after each change, so edits are only seen once stored.
    /// </summary>
    internal sealed class ParameterDisplayItemHelper : IParameterDisplayItemHelper
    {
        private readonly DateTimeFormatterFilter dateTimeFormatterFilter;
        private readonly Dictionary<Guid, ParameterDisplayItem> displayItems;
        private readonly string equalsSign;
        private readonly string positiveValueSign;

        private readonly INumericDisplayViewModel viewModel;

        private LargestStrings displayMaximumStrings;
        /// <summary>
        /// Set when any of the widest strings changes, and cleared only by UpdateView after it
        /// pushes them to the view, so the view is not resized on every refresh.
        /// </summary>
        private bool longestStringsDisplayUpdateRequired;



        public ParameterDisplayItemHelper(INumericDisplayViewModel viewModel)
        {
            this.viewModel = viewModel;
            displayItems = new Dictionary<Guid, ParameterDisplayItem>();
            displayMaximumStrings = new LargestStrings();
            // A new NumberFormatInfo is culture-invariant, so the sign appended for width checks
            // is the invariant positive sign whatever the user's culture.
            NumberFormatInfo numberFormatInfo = new NumberFormatInfo();
            positiveValueSign = numberFormatInfo.PositiveSign;
            // The leading space and equals sign are appended to each candidate value before
            // measuring, so the value column reserves room for them.
            equalsSign = " =";
            dateTimeFormatterFilter = new DateTimeFormatterFilter("ddmmyy.hhmm");
        }

        /// <summary>
        /// Checks whether parameter instance exists
        /// </summary>
        /// <param name="instanceIdentifier">Parameter instance identifer.  Does not correspond to parameter ID.</param>
        public bool Contains(Guid instanceIdentifier)
        {
            return displayItems.ContainsKey(instanceIdentifier);
        }

        /// <summary>
        /// Collection of parameter display items.  Key is instance identifier
        /// </summary>
        public Dictionary<Guid, ParameterDisplayItem> Items => displayItems;

        /// <summary>
        /// Loops through parameter display items, calculating their largest widths
        /// and stores them in a class variable
        /// </summary>
        private void FindLongestDisplayStrings()
        {
            string displayName = string.Empty;
            double longestDisplayNameWidth = 0;

            string description = string.Empty;
            double longestDescriptionWidth = 0;

            string displayValueMaximum = string.Empty;
            double longestDisplayValueMaximumWidth = 0;

            string displayUnits = string.Empty;
            double longestDisplayUnitsLength = 0;

            // Works on a copied list of the rows. With no rows every widest string stays empty and
            // every width zero.
            foreach (ParameterDisplayItem parameter in displayItems.Values.ToList())
            {
                // Strict greater-than keeps the first row seen when widths tie, so tied rows do
                // not flip the chosen string between passes.
                if (parameter.DisplayNameWidth > longestDisplayNameWidth)
                {
                    displayName = parameter.DisplayName;
                    longestDisplayNameWidth = parameter.DisplayNameWidth;
                }

                if (parameter.DisplayDescriptionWidth > longestDescriptionWidth)
                {
                    description = parameter.DisplayDescription;
                    longestDescriptionWidth = parameter.DisplayDescriptionWidth;
                }

                if (parameter.DisplayValueMaximumWidth > longestDisplayValueMaximumWidth)
                {
                    displayValueMaximum = parameter.DisplayValueMaximum;
                    longestDisplayValueMaximumWidth = parameter.DisplayValueMaximumWidth;
                }

                if (parameter.DisplayUnitsWidth > longestDisplayUnitsLength)
                {
                    displayUnits = parameter.DisplayUnits;
                    longestDisplayUnitsLength = parameter.DisplayUnitsWidth;
                }
            }

            //if any of the longest stings changes update the view
            bool updateRequired = false;
            // The strings, not the widths, are compared. A change to a different string of the
            // same width still marks the view for an update.
            if (displayName != displayMaximumStrings.DisplayName)
            {
                displayMaximumStrings.DisplayName = displayName;
                updateRequired = true;
            }

            if (description != displayMaximumStrings.DisplayDescription)
            {
                displayMaximumStrings.DisplayDescription = description;
                updateRequired = true;
            }

            if (displayValueMaximum != displayMaximumStrings.DisplayValue)
            {
                displayMaximumStrings.DisplayValue = displayValueMaximum;
                updateRequired = true;
            }

            if (displayUnits != displayMaximumStrings.DisplayUnits)
            {
                displayMaximumStrings.DisplayUnits = displayUnits;
                updateRequired = true;
            }

            if (updateRequired)
            {
                longestStringsDisplayUpdateRequired = true;
            }
        }

        /// <summary>
        /// Determines the maximum width of value displayed for a particular parameter
        /// by checking the maximum and minimum converted display value
        /// </summary>
        /// <param name="paramController">Parameter controller for which maximums are to be checked</param>
        /// <param name="maxStringDisplayable">The string with highest width encountered</param>
        private double GetMaxmumParameterValueWidth(IParameterController paramController, out string maxStringDisplayable)
        {
            //get display value for maximum and minimum converted value
            //return the larger of the two display string sizes
            string paramDisplayMaximum = paramController.FormatValue(paramController.DisplayMaximum);
            // Both ends of the display range are formatted, because either one may render wider,
            // for example "-1000.0" against "9999.9".
            string paramDisplayMinimum = paramController.FormatValue(paramController.DisplayMinimum);

            // The sign is appended to both candidates purely to reserve width when signs are
            // shown. It is never part of a displayed value.
            if (viewModel.ParametersTextShowSigns)
            {
                paramDisplayMaximum += positiveValueSign;
                paramDisplayMinimum += positiveValueSign;
            }

            paramDisplayMaximum += equalsSign;
            paramDisplayMinimum += equalsSign;

            double maximumWidth = StringSizeHelper.CalculateStringWidth(paramDisplayMaximum);
            double minimumWidth = StringSizeHelper.CalculateStringWidth(paramDisplayMinimum);
            double maximumDisplayWidth = Math.Max(maximumWidth, minimumWidth);
            // On equal widths the formatted maximum is chosen as the widest string.
            if (maximumDisplayWidth == maximumWidth)
            {
                maxStringDisplayable = paramDisplayMaximum;
            }
            else
            {
                maxStringDisplayable = paramDisplayMinimum;
            }

            //get the width of all text labels and return the larger value
            if (paramController.Conversion is ITextConversion textConversion)
            {
                foreach (KeyValuePair<double, string> value in textConversion.TextLookupValues)
                {
                    double lookupTextWidth = StringSizeHelper.CalculateStringWidth(value.Value);
                    if (lookupTextWidth > maximumDisplayWidth)
                    {
                        maximumDisplayWidth = lookupTextWidth;
                        maxStringDisplayable = value.Value;
                    }
                }
            }
            return maximumDisplayWidth;
        }

        /// <summary>
        /// Processes a new parameter controller and adds it to the collection of displayed parameters
        /// </summary>
        /// <param name="paramController">Parameter controller to add</param>
        public void ProcessParameter(IParameterController paramController)
        {
            // Adding an instance that is already present is ignored. The existing row, with its
            // selection and latest values, is left unchanged.
            if (displayItems.ContainsKey(paramController.InstanceIdentifier))
            {
                return;
            }

            int displayNameLength = 0;
            string displayName = string.Empty;
            // A null or empty name, description or units is stored as an empty string with zero
            // length, and CalculateStringWidth gives zero width for it.
            if (!string.IsNullOrEmpty(paramController.DisplayName))
            {
                displayName = paramController.DisplayName;
                displayNameLength = paramController.DisplayName.Length;
            }

            int descriptionLength = 0;
            string description = string.Empty;
            if (!string.IsNullOrEmpty(paramController.FullDescription))
            {
                description = paramController.FullDescription;
                descriptionLength = paramController.FullDescription.Length;
            }

            int displayUnitsLength = 0;
            string displayUnits = string.Empty;
            if (!string.IsNullOrEmpty(paramController.Units))
            {
                displayUnits = paramController.Units;
                displayUnitsLength = paramController.Units.Length;
            }

            ParameterDisplayItem parameterDisplayItem = new ParameterDisplayItem
                                                            {
                                                                InstanceIdentifier = paramController.InstanceIdentifier,
                                                                ParentInstanceIdentifier = paramController.ParentInstanceIdentifier,
                                                                DisplayColour = ColorConverterHelper.ConvertColorToInt(
                                                                    paramController.Color.ToMediaColor()),
                                                                Identifier = paramController.Identifier,

                                                                DisplayName = displayName,
                                                                DisplayNameLength = displayNameLength,
                                                                DisplayNameWidth = StringSizeHelper.CalculateStringWidth(displayName),

                                                                DisplayDescription = description,
                                                                DisplayDescriptionLength = descriptionLength,
                                                                DisplayDescriptionWidth = StringSizeHelper.CalculateStringWidth(description),

                                                                DisplayUnits = displayUnits,
                                                                DisplayUnitsLength = displayUnitsLength,
                                                                DisplayUnitsWidth = StringSizeHelper.CalculateStringWidth(displayUnits),

                                                                ParameterSetModel = viewModel?.ParameterSetProvider?.GetParentParameterSetController(paramController)?.Model
                                                            };

            // Works out the widest value string from the controller's current display range and
            // sign setting. A later change to either only takes effect through
            // UpdateParameterDisplayMaxMin.
            parameterDisplayItem.DisplayValueMaximumWidth = GetMaxmumParameterValueWidth(paramController, out string maxValueStringDisplayable);
            parameterDisplayItem.DisplayValueMaximum = maxValueStringDisplayable;

            //add parameters to display items
            displayItems.Add(paramController.InstanceIdentifier, parameterDisplayItem);
        }

        /// <summary>
        /// Returns a snapshot list, so later adds or removals do not change a list already handed
        /// out.
        /// </summary>
        internal IReadOnlyList<ParameterDisplayItem> GetDisplayParameters() => displayItems.Values.ToList();

        /// <summary>
        /// Socket point to clear items from collection
        /// </summary>
        public void Clear()
        {
            // The widest strings are reset before the recalculation. After that the empty
            // collection yields empty strings, which only raise the update flag if the view held
            // non-empty ones.
            displayMaximumStrings = new LargestStrings();
            displayItems.Clear();
            FindLongestDisplayStrings();
        }

        /// <summary>
        /// Socket point to synchronise parameters.
        /// Note:  This really should be called once.  Other Paramter Item Helper implementations
        ///        set this variable in their constructors.  The numeric display only allows parameter
        ///        additions and removals via the added or removed events
        /// </summary>
        public void PerformSynchronisation()
        {
            if (viewModel == null)
            {
                return;
            }
            // Null controllers are dropped so ProcessParameter never dereferences one.
            List<IParameterController> parameterControllers = viewModel.ParameterSetProvider.AvailablePrimaryParameterControllers.Where(s => s != null).ToList();

            //keep a copy of the current dictionary so any individual controller selection
            //that is already done can be kept
            Dictionary<Guid, ParameterDisplayItem> currentParamSelection = new Dictionary<Guid, ParameterDisplayItem>(displayItems);

            // The dictionary is rebuilt from the provider's list, so rows whose controllers are no
            // longer available are dropped. Surviving rows keep their stored state, including
            // selection and last values.
            displayItems.Clear();

            foreach (IParameterController paramController in parameterControllers)
            {
                // Existing rows are reused as they are. Their name, units and widths are not
                // recalculated here.
                if (currentParamSelection.ContainsKey(paramController.InstanceIdentifier))
                {
                    displayItems.Add(paramController.InstanceIdentifier,
                                     currentParamSelection[paramController.InstanceIdentifier]);
                }
                else
                {
                    ProcessParameter(paramController);
                }
            }
            FindLongestDisplayStrings();
        }

        /// <summary>
        /// Updates the numeric display with the current collection of displayItems
        /// </summary>
        public void RefreshView()
        {
            // Pushes the widest strings every time, whatever the update flag says, unlike
            // UpdateView.
            viewModel.View?.UpdateLongestStrings(displayMaximumStrings);
            viewModel.View?.UpdateDisplay(displayItems);
        }

        /// <summary>
        /// Socket point to remove specified parameter from collection
        /// </summary>
        /// <param name="instanceIdentifier">Instance identifier of parameter item to remove</param>
        public void RemoveParameterFromCollection(Guid instanceIdentifier)
        {
            if (!displayItems.ContainsKey(instanceIdentifier))
            {
                return;
            }

            // Removing a row does not recalculate the widest strings, so the view keeps the widths
            // reserved for the removed parameter until another update recalculates them.
            displayItems.Remove(instanceIdentifier);
        }

        /// <summary>
        /// Updates the display colour of a particular parameter
        /// </summary>
        /// <param name="paramController">The parameter controller who's colour has changed</param>
        public void UpdateParameterDisplayColour(IParameterController paramController)
        {
            if (displayItems.TryGetValue(paramController.InstanceIdentifier, out ParameterDisplayItem paramDisplayItem))
            {
                // Only the colour changes, and colour has no effect on any width, so the widest
                // strings are not recalculated.
                paramDisplayItem.DisplayColour = ColorConverterHelper.ConvertColorToInt(paramController.Color.ToMediaColor());
                displayItems[paramController.InstanceIdentifier] = paramDisplayItem;
            }
        }

        /// <summary>
        /// Updates the display maximum and minimum of a particular parameter
        /// </summary>
        /// <param name="paramController">The parameter controller who's maximums or minimums have changed</param>
        public void UpdateParameterDisplayMaxMin(IParameterController paramController)
        {
            if (displayItems.TryGetValue(paramController.InstanceIdentifier, out ParameterDisplayItem paramDisplayItem))
            {
                paramDisplayItem.DisplayValueMaximumWidth = GetMaxmumParameterValueWidth(paramController, out string maxValueStringDisplayable);
                paramDisplayItem.DisplayValueMaximum = maxValueStringDisplayable;
                displayItems[paramController.InstanceIdentifier] = paramDisplayItem;
                FindLongestDisplayStrings();
            }
        }

        /// <summary>
        /// Updates the display units of a particular parameter
        /// </summary>
        /// <param name="paramController">The parameter controller who's units have changed</param>
        public void UpdateParameterDisplayUnits(IParameterController paramController)
        {
            if (displayItems.TryGetValue(paramController.InstanceIdentifier, out ParameterDisplayItem paramDisplayItem))
            {
                paramDisplayItem.DisplayUnits = paramController.Units ?? string.Empty;
                paramDisplayItem.DisplayUnitsLength = paramDisplayItem.DisplayUnits.Length;
                paramDisplayItem.DisplayUnitsWidth = StringSizeHelper.CalculateStringWidth(paramDisplayItem.DisplayUnits);
                displayItems[paramController.InstanceIdentifier] = paramDisplayItem;
                FindLongestDisplayStrings();
            }
        }

        /// <summary>
        /// Updates the display name of a particular parameter
        /// </summary>
        /// <param name="paramController">The parameter controller who's display name has changed</param>
        public void UpdateParameterDisplayName(IParameterController paramController)
        {
            if (displayItems.TryGetValue(paramController.InstanceIdentifier, out ParameterDisplayItem paramDisplayItem))
            {
                paramDisplayItem.DisplayName = paramController.DisplayName ?? string.Empty;
                paramDisplayItem.DisplayNameLength = paramDisplayItem.DisplayName.Length;
                paramDisplayItem.DisplayNameWidth = StringSizeHelper.CalculateStringWidth(paramDisplayItem.DisplayName);
                displayItems[paramController.InstanceIdentifier] = paramDisplayItem;
                FindLongestDisplayStrings();
            }
        }

        /// <summary>
        /// Updates the selection state of a particular parameter
        /// </summary>
        /// <param name="paramController">The parameter controller who's display name has changed</param>
        public void UpdateParameterSelectedState(IParameterController paramController)
        {
            if (displayItems.TryGetValue(paramController.InstanceIdentifier, out ParameterDisplayItem paramDisplayItem))
            {
                // Selection has no effect on layout. It only decides which rows a selected-only
                // clipboard copy includes.
                paramDisplayItem.IsSelected = paramController.IsSelected;
                displayItems[paramController.InstanceIdentifier] = paramDisplayItem;
            }
        }

        /// <summary>
        /// Updates the values of a parameter with the latest values
        /// </summary>
        /// <param name="instanceIdentifier">Identifier of the parameter to update</param>
        /// <param name="sampleValue">The new parameter sample value</param>
        /// <param name="formattedValue">The formatted parameter display value</param>
        /// <param name="sampleStatusIndicator">Sample status symbol - !!*** or ****</param>
        /// <param name="isInCriticalRange">Parameter value is in a critical range</param>
        /// <param name="isInWarningRange">Parameter value is in a warning rage</param>
        public void UpdateParameterSampleResultValues(Guid instanceIdentifier, double sampleValue, string formattedValue, string sampleStatusIndicator, bool isInCriticalRange, bool isInWarningRange)
        {
            if (displayItems.TryGetValue(instanceIdentifier, out ParameterDisplayItem paramDisplayItem))
            {
                string initialFormattedValue = formattedValue;
                // The units and value pass through the date/time filter before they are stored.
                // The units shown can therefore differ from the controller's units, and widths are
                // not recalculated for them here.
                paramDisplayItem.DisplayUnits = dateTimeFormatterFilter.UnitsFor(paramDisplayItem);
                formattedValue = dateTimeFormatterFilter.ValueFor(paramDisplayItem, initialFormattedValue);

                //update parameter display values
                paramDisplayItem.FormattedValue = formattedValue;
                // A null formattedValue or sampleStatusIndicator would throw here. Callers must
                // pass strings, even empty ones.
                paramDisplayItem.FormattedValueLength = formattedValue.Length;
                paramDisplayItem.IsInCriticalRange = isInCriticalRange;
                paramDisplayItem.IsInWarningRange = isInWarningRange;
                paramDisplayItem.SampleStatusIndicator = sampleStatusIndicator;
                paramDisplayItem.SampleStatusIndicatorLength = sampleStatusIndicator.Length;
                // The trend is judged against the previous sample stored on the row. On a row's
                // first sample the comparison is against the row's initial SampleValue. Any
                // comparison with NaN is false, so a NaN sample clears both trend flags.
                if (sampleValue > paramDisplayItem.SampleValue)
                {
                    paramDisplayItem.CurrentValueIsAboveLast = true;
                    paramDisplayItem.CurrentValueIsBelowLast = false;
                }
                else if (sampleValue < paramDisplayItem.SampleValue)
                {
                    paramDisplayItem.CurrentValueIsAboveLast = false;
                    paramDisplayItem.CurrentValueIsBelowLast = true;
                }
                else
                {
                    paramDisplayItem.CurrentValueIsAboveLast = false;
                    paramDisplayItem.CurrentValueIsBelowLast = false;
                }

                paramDisplayItem.SampleValue = sampleValue;

                displayItems[instanceIdentifier] = paramDisplayItem;
            }
        }

        /// <summary>
        /// Called for routine refreshes. Row data is always pushed, but the widest strings are
        /// pushed only when they have changed since the last push.
        /// </summary>
        public void UpdateView()
        {
            if (longestStringsDisplayUpdateRequired)
            {
                longestStringsDisplayUpdateRequired = false;
                viewModel.View?.UpdateLongestStrings(displayMaximumStrings);
            }
            viewModel.View?.UpdateDisplay(displayItems);
        }
    }
}
