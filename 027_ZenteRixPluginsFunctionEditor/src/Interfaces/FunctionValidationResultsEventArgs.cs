/*
 * Event data that wraps a FunctionValidationResults. The value is fixed at construction, and a
 * null argument is stored as given.
 */
namespace ZenteRix.Plugins.FunctionEditor.Interfaces
{
    using System;
    using System.Diagnostics.CodeAnalysis;
    using ZenteRix.Plugins.FunctionEditor.Validation;

    internal sealed class FunctionValidationResultsEventArgs : EventArgs
    {
        #region Constructors

        public FunctionValidationResultsEventArgs(FunctionValidationResults validationResults)
        {
            this.ValidationResults = validationResults;
        }

        #endregion

        #region Properties

        public FunctionValidationResults ValidationResults { get; private set; }

        #endregion
    }
}
