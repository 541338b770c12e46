namespace ZenteRix.Plugins.FunctionEditor.Interfaces
{
    using System;
    using System.Diagnostics.CodeAnalysis;

    /// <summary>
    /// Event data for a change of the selected function definition. Either value may be null, for
    /// example when nothing was selected before or nothing is selected after.
    /// </summary>
    internal sealed class SelectedFunctionDefinitionChangedEventArgs : EventArgs
    {
        #region Constructors

        /// <summary>
        /// Construtor.
        /// </summary>
        public SelectedFunctionDefinitionChangedEventArgs(IFunctionDefinitionController oldValue, IFunctionDefinitionController newValue)
        {
            // Both values are stored unchecked, so handlers can compare OldValue and NewValue to
            // detach from the old controller and attach to the new one.
            this.OldValue = oldValue;
            this.NewValue = newValue;
        }

        #endregion


        #region Properties

        /// <summary>
        /// Gets the new value.
        /// </summary>
        /// <value>The new value.</value>
        public IFunctionDefinitionController NewValue { get; private set; }

        /// <summary>
        /// Gets the old value.
        /// </summary>
        /// <value>The old value.</value>
        public IFunctionDefinitionController OldValue { get; private set; }

        #endregion
    }
}
