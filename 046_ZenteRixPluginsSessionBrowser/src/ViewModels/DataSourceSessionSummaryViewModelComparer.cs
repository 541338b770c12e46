using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Reflection;
using ZenteRix.Plugins.SessionBrowser.Interfaces;

namespace ZenteRix.Plugins.SessionBrowser.ViewModels
{
    /// <summary>
    /// Orders session view models with pinned sessions always ahead of unpinned ones, whatever the
    /// sort direction; within each group it sorts by the named property, or by Identifier when no
    /// property is given.
    /// </summary>
    internal class DataSourceSessionSummaryViewModelComparer : IComparer<IDataSourceSessionSummaryViewModel>, IComparer
    {
        #region Fields

        /// <summary>
        /// Comparer instance.
        /// </summary>
        private readonly Comparer comparer = new Comparer(CultureInfo.InvariantCulture);

        /// <summary>
        /// Sorting direction.
        /// </summary>
        private readonly ListSortDirection direction;

        /// <summary>
        /// Property args.
        /// </summary>
        private readonly object[] propertyArgs;

        /// <summary>
        /// Property being compared.
        /// </summary>
        private readonly PropertyInfo propertyInfo;

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the DataSourceSessionSummaryViewModelComparer class.
        /// </summary>
        public DataSourceSessionSummaryViewModelComparer(string property, ListSortDirection direction)
        {
            // A null or empty property leaves propertyInfo null and direction at its default,
            // Ascending, so items compare by Identifier ascending.
            if (string.IsNullOrEmpty(property))
            {
                return;
            }

            // Set direction.
            this.direction = direction;

            // A name in brackets, e.g. "[Driver]", is read through the indexer with "Driver" as
            // its argument rather than looked up as a property.
            if (property.StartsWith("[", StringComparison.InvariantCulture))
            {
                if (!property.EndsWith("]", StringComparison.InvariantCulture))
                {
                    throw new ArgumentException(
                        "Value must either be a property name or a reference via the indexer e.g. [Driver]",
                        "property");
                }

                // The indexer of an interface is exposed to reflection as a property named "Item".
                this.propertyInfo = typeof(IDataSourceSessionSummaryViewModel).GetProperty("Item");

                if (this.propertyInfo == null)
                {
                    throw new InvalidOperationException(
                        "Indexer property 'Item' was not found on type IDataSourceSessionSummaryViewModel");
                }

                // Set property args.
                this.propertyArgs = new object[]
                                        {
                                            property.Substring(1, property.Length - 2)
                                        };
            }
            else
            {
                // Get property info.
                this.propertyInfo = typeof(IDataSourceSessionSummaryViewModel).GetProperty(property);

                // An unknown property name fails here at construction instead of on every
                // comparison.
                if (this.propertyInfo == null)
                {
                    throw new InvalidOperationException(
                        "Property '" + property + "' was not found on type IDataSourceSessionSummaryViewModel");
                }
            }
        }
               #endregion
        #region Methods

        /// <summary>
        /// Implements interface.
        /// </summary>
        public int Compare(object x, object y)
        {
            // The casts throw InvalidCastException if either object is not an
            // IDataSourceSessionSummaryViewModel.
            return this.Compare((IDataSourceSessionSummaryViewModel)x, (IDataSourceSessionSummaryViewModel)y);
        }

        /// <summary>
        /// Compares two objects.
        /// </summary>
        /// <param name="x">The first <see cref="T:T"/> object to compare.</param>
        /// <param name="y">The second <see cref="T:T"/> object to compare.</param>
        /// <returns>A value that indicates the relative order of the objects being compared.</returns>
        public int Compare(IDataSourceSessionSummaryViewModel x, IDataSourceSessionSummaryViewModel y)
        {
            // Parameter check.
            if (x == null || y == null)
            {
                throw new ArgumentNullException();
            }
            
            // Check if pinned.
            if (x.IsPinned && !y.IsPinned)
            {
                // The pinned checks return before the direction is applied, so a descending sort
                // keeps pinned items on top.
                return -1;
            }

            if (y.IsPinned && !x.IsPinned)
            {
                return 1;
            }

            // Get object references.
            object xValue;
            object yValue;
            
            // Are we comparing properties, or the objects themselves.
            if (this.propertyInfo == null)
            {
                // Both pinned or both unpinned: fall through to the value comparison.
                xValue = x.Identifier;
                yValue = y.Identifier;
            }
            else
            {
                // Get value to compare on.
                xValue = this.propertyInfo.GetValue(x, this.propertyArgs);
                yValue = this.propertyInfo.GetValue(y, this.propertyArgs);
            }

            // Do comparison.
            int ret = comparer.Compare(xValue, yValue);

            // Return.
            return this.direction == ListSortDirection.Ascending
                       ? ret
                       : -ret;
        }

        #endregion
    }
}
