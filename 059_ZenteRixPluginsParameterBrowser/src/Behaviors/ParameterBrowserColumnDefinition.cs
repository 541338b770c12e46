using System.Windows.Controls;

using ZenteRix.Platform.Presentation.Wpf.Behaviors;

namespace ZenteRix.Plugins.ParameterBrowser.Behaviors
{
    /// <summary>
    /// Mutable description of one grid column. Index is the display position kept when serializing.
    /// </summary>
    public class ParameterBrowserColumnDefinition : IColumnDefinition
    {
        /// <summary>
        /// The column title
        /// </summary>
        public string Header
        {
            get;
            set;
        }

        /// <summary>
        /// The display index
        /// </summary>
        /// <remarks>
        /// Used when serializing
        /// </remarks>
        public int Index
        {
            get;
            set;
        }

        /// <summary>
        /// Whether the column is visible
        /// </summary>
        public bool IsVisible
        {
            get;
            set;
        }

        /// <summary>
        /// The name of the property this column is bound to
        /// </summary>
        public string Property
        {
            get;
            set;
        }

        /// <summary>
        /// The initial (sized) width of the column.
        /// </summary>
        public DataGridLength Width
        {
            // A DataGridLength, so it can hold auto and star sizes as well as pixel widths.
            get;
            set;
        }
    }
}
