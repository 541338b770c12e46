/*
 * Picks one of two templates by whether the item is an instance of DataType.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace ZenteRix.Plugins.SessionBrowser.Views.TemplateSelectors
{
    class TypeBasedDataTemplateSelector : DataTemplateSelector
    {
        #region Public Properties

        public DataTemplate IsNotTypeTemplate { get; set; }

        public DataTemplate IsTypeTemplate { get; set; }

        public Type DataType { get; set; }

        #endregion //Public Properties

        #region Public Methods

        /// <summary>
        /// DataType must be set before the first selection, or this throws. A null item throws
        /// ArgumentException with "item" as its message.
        /// </summary>
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            if (this.DataType == null)
                throw new InvalidOperationException("DataType must be specified");
            if (item == null)
                throw new ArgumentException("item");
            // IsInstanceOfType also matches subclasses and interface implementations.
            if (!this.DataType.IsInstanceOfType(item))
                return this.IsNotTypeTemplate;
            else
                return this.IsTypeTemplate;
        }

        #endregion //Public Methods


    }
}
