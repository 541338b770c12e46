using System;
using System.Windows.Data;

using ZenteRix.Api;
using ZenteRix.Api.Presentation;
using ZenteRix.Api.Presentation.ViewModels;

namespace ZenteRix.Plugins.SessionBrowser.ViewModels
{
    /// <summary>
    /// Serializable view item for column configuration.
    /// </summary>
    internal sealed class ColumnItem : ViewModelBase, ISessionBrowserColumnItem
    {
        private int displayIndex;
        private string header;
        private bool isChecked;
        private bool isFilterable;
        private bool isReadOnly;
        /// <summary>
        /// Columns are sortable by default, while filtering, visibility and read-only all default
        /// to false.
        /// </summary>
        private bool isSortable = true;
        private bool isVisible;
        private string name;
        private double width;

        public ColumnItem(string name)
        {
            // The header starts out equal to the name and can be changed later without affecting
            // the binding.
            Name = name;
            Header = name;
            // Binds through the indexer with the column name, for example "[VersionString]", which
            // tree items resolve through this[string].
            Binding = new Binding("[" + name + "]");
            // NaN leaves the width unset rather than fixed.
            Width = Double.NaN;
        }

        /// <summary>
        /// The data binding for the column.
        /// </summary>
        public Binding Binding { get; set; }

        /// <summary>
        /// The data type of the column; set to a visible column initially during synchronization.
        /// </summary>
        public Type DataType { get; set; }

        /// <summary>
        /// The display index represents the position of the column, based off other column positions
        /// (0=first, 1=second, etc.)
        /// </summary>
        public int DisplayIndex
        {
            get { return displayIndex; }
            set
            {
                if (displayIndex == value)
                    return;
                displayIndex = value;
                NotifyPropertyChanged("DisplayIndex");
            }
        }

        /// <summary>
        /// The display header for the column.
        /// </summary>
        public string Header
        {
            get { return header; }
            set
            {
                if (header == value)
                    return;
                header = value;
                NotifyPropertyChanged("Header");
            }
        }

        /// <summary>
        /// Indicates whether the column is enabled.
        /// </summary>
        public bool IsChecked
        {
            get { return isChecked; }
            set
            {
                // Unlike the other notifying setters, this one raises a notification even when the
                // value does not change.
                isChecked = value;
                NotifyPropertyChanged("IsChecked");
            }
        }

        /// <summary>
        /// Indicates whether the column contains colors (such as annset colors).
        /// </summary>
        public bool IsColorColumn { get; set; }

        /// <summary>
        /// Indicates whether the column is a data source column.
        /// </summary>
        public bool IsDataSourceColumn { get; set; }

        /// <summary>
        /// Indicates whether the column is filterable.
        /// </summary>
        public bool IsFilterable
        {
            get { return isFilterable; }
            set
            {
                if (isFilterable == value)
                    return;
                isFilterable = value;
                NotifyPropertyChanged("IsFilterable");
            }
        }

        /// <summary>
        /// Indicates whether the column is a fixedsessionset column.
        /// </summary>
        public bool IsFixedSessionSetColumn { get; set; }

        /// <summary>
        /// Indicates whether the column should display identifier icons.
        /// </summary>
        public bool IsIdentifierColumn { get; set; }

        /// <summary>
        /// Indicates whether the column is a locked column.
        /// </summary>
        public bool IsLocked { get; set; }

        /// <summary>
        /// Indicates whether the column is an overlaymode column.
        /// </summary>
        public bool IsOverlayModeColumn { get; set; }

        /// <summary>
        /// Indicates whether the column is pinned.
        /// </summary>
        public bool IsPinnedColumn { get; set; }

        /// <summary>
        /// Indicates whether the column is the primary column.
        /// </summary>
        public bool IsPrimaryColumn { get; set; }

        /// <summary>
        /// Indicates whether the column is read-only.
        /// </summary>
        public bool IsReadOnly
        {
            get { return isReadOnly; }
            set
            {
                if (isReadOnly == value)
                    return;
                isReadOnly = value;
                NotifyPropertyChanged("IsReadOnly");
            }
        }

        /// <summary>
        /// Indicates whether the column is a recorder column.
        /// </summary>
        public bool IsRecorderColumn { get; set; }

        /// <summary>
        /// Indicates whether the column is sortable.
        /// </summary>
        public bool IsSortable
        {
            get { return isSortable; }
            set
            {
                if (isSortable == value)
                    return;
                isSortable = value;
                NotifyPropertyChanged("IsSortable");
            }
        }

        /// <summary>
        /// Indicates whether the column should display state icons.
        /// </summary>
        public bool IsStateColumn { get; set; }

        /// <summary>
        /// Indicates whether the column is visible.
        /// </summary>
        public bool IsVisible
        {
            get { return isVisible; }
            set
            {
                if (isVisible == value)
                    return;
                isVisible = value;
                NotifyPropertyChanged("IsVisible");
            }
        }

        /// <summary>
        /// The name of the column.
        /// </summary>
        public string Name
        {
            get { return name; }
            set
            {
                if (name == value)
                    return;
                name = value;
                NotifyPropertyChanged("Name");
            }
        }

        /// <summary>
        /// The width of the column.
        /// </summary>
        public double Width
        {
            get { return width; }
            set
            {
                // This comparison treats NaN as unequal to itself, so assigning NaN again still
                // raises a Width notification.
                if (width == value)
                    return;
                width = value;
                NotifyPropertyChanged("Width");
            }
        }
    }
}
