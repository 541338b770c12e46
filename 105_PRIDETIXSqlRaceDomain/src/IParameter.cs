using System;
using System.ComponentModel;

namespace PRIDETIX.SqlRace.Domain
{
    /// <summary>
    /// A parameter whose changes are reported through INotifyPropertyChanged.
    /// </summary>
    public interface IParameter : INotifyPropertyChanged
    {
        #region Events

        /// <summary>
        /// Event that occurs when the underlying data source has changed
        /// </summary>
        event EventHandler UnderlyingDataSourceChanged;

        #endregion Events

        #region Properties

        /// <summary>
        /// Indicates whether or not the parameter can be accessed enough to allow using it.
        /// </summary>
        bool Available { get; }

        /// <summary>
        /// Indicates if recalculation is supported in the Function parameter or not.
        /// </summary>
        bool CanRecalculate { get; }

        /// <summary>
        /// Gets or sets the ParameterIdentifier for the ParameterBase instance.
        /// </summary>
        string Identifier { get; }

        /// <summary>
        /// Determines whether this parameter will be displayed in Published Parameter browser or not.
        /// </summary>
        bool ShowInBrowser { get; }

        #endregion Properties

        #region Methods

        /// <summary>
        /// Recalculates the scale factor and offset for a enum type parameter 
        /// </summary>
        void Recalculate();

        #endregion Methods
    }
}
