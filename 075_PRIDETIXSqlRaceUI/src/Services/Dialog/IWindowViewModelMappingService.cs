namespace PRIDETIX.SqlRace.UI.Services.Dialog
{
    using System;
    using System.ComponentModel.Composition;

    /// <summary>
    /// InheritedExport lets MEF discover implementations without each one carrying its own Export
    /// attribute.
    /// </summary>
    [InheritedExport]
    public interface IWindowViewModelMappingService
    {
        /// <summary>
        /// Add a view model type to view type mapping.
        /// </summary>
        /// <param name="viewModelType">The view model type</param>
        /// <param name="viewType">The view type</param>
        void AddMapping(Type viewModelType, Type viewType);

        /// <summary>
        /// Get the view type for a given view model type.
        /// </summary>
        /// <param name="viewModelType">The view model type</param>
        /// <returns>The view type</returns>
        Type GetWindowTypeFromViewModelType(Type viewModelType);
    }
}
