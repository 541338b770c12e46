/*
 * Browser item for a parameter or parameter set, built from either source with the same mapping,
 * plus a Clone that copies every property into a new instance. Filter settings start as no filter
 * at frequency 0; display range and format come from the parameter.
 */
using System.Linq;

using ZenteRix.Api;
using ZenteRix.Api.Data.Parameters;
using ZenteRix.Plugins.GroupedBrowser.Interfaces;

namespace ZenteRix.Plugins.GroupedBrowser.Models
{
    internal sealed class ParameterBrowserGroupItem : BrowserGroupItem, IParameterBrowserGroupItem
    {
        public ParameterBrowserGroupItem(IParameterSet parameterSet)
        {
            Description = parameterSet.Description;
            // Filter settings are not read from the source; each new item starts unfiltered.
            FilterType = Api.FilterType.None;
            FilterFrequency = 0.0;
            Identifier = parameterSet.Identifier;
            Name = parameterSet.Name;
            Units = parameterSet.Units;
            IsSlowRow = parameterSet.IsSlowRow;
            IsFunction = parameterSet.IsFunction;
            IsVirtual = parameterSet.IsVirtual;
            ApplicationName = parameterSet.ApplicationName;
            ShowInBrowser = parameterSet.ShowInBrowser;

            // Display range and format string come from the set's first parameter only; with an
            // empty set they stay null.
            IParameter parameter = parameterSet.Parameters.FirstOrDefault();

            if (parameter != null)
            {
                DisplayMaximum = parameter.Maximum;
                DisplayMinimum = parameter.Minimum;
                FormatString = parameter.FormatString;
            }
        }

        public ParameterBrowserGroupItem(IParameter parameter)
        {
            Description = parameter.Description;
            FilterType = Api.FilterType.None;
            FilterFrequency = 0.0;
            Identifier = parameter.Identifier;
            Name = parameter.Name;
            Units = parameter.Units;
            IsSlowRow = parameter.IsSlowRow;
            IsFunction = parameter.IsFunction;
            IsVirtual = parameter.IsVirtual;
            ApplicationName = parameter.ApplicationName;
            ShowInBrowser = parameter.ShowInBrowser;

            DisplayMaximum = parameter.Maximum;
            DisplayMinimum = parameter.Minimum;
            FormatString = parameter.FormatString;
        }

        /// <summary>
        /// Used by Clone, which fills every property through an object initializer.
        /// </summary>
        private ParameterBrowserGroupItem() { }

        #region Bindable (get/set) Information (IParameterBrowserGroupItem)

        /// <summary>
        /// Public setters let these change after construction; Clone copies their current values.
        /// </summary>
        public string ApplicationName { get; set; }

        public double? DisplayMaximum { get; set; }

        public double? DisplayMinimum { get; set; }

        public double? FilterFrequency { get; set; }

        public FilterType? FilterType { get; set; }

        public string FormatString { get; set; }

        public bool IsFunction { get; set; }

        public bool IsSlowRow { get; set; }

        public bool IsVirtual { get; set; }

        public string Units { get; set; }

        #endregion

        /// <summary>
        /// Copies all fourteen properties, so the clone's filter and display settings can be edited
        /// without touching this item; a property added later is left at its default in clones
        /// unless listed here.
        /// </summary>
        public IParameterBrowserGroupItem Clone()
        {
            ParameterBrowserGroupItem clone =
                new ParameterBrowserGroupItem
                {
                    Description = Description,
                    FilterType = FilterType,
                    FilterFrequency = FilterFrequency,
                    Identifier = Identifier,
                    Name = Name,
                    Units = Units,
                    IsSlowRow = IsSlowRow,
                    IsFunction = IsFunction,
                    IsVirtual = IsVirtual,
                    ApplicationName = ApplicationName,
                    ShowInBrowser = ShowInBrowser,
                    DisplayMaximum = DisplayMaximum,
                    DisplayMinimum = DisplayMinimum,
                    FormatString = FormatString
                };

            return clone;
        }

        public bool ShowInBrowser { get; set; }
    }
}
