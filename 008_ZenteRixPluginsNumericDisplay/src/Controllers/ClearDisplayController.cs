using System;
using ZenteRix.Api.Data.Parameters;
using ZenteRix.Plugins.NumericDisplay.Helpers;
using ZenteRix.Plugins.NumericDisplay.Interfaces;

namespace ZenteRix.Plugins.NumericDisplay.Controllers
{
    /// <summary>
    /// Handles clear operations of the display.
    /// </summary>
    internal sealed class ClearDisplayController
    {
        /// <summary>
        /// Process-wide id for clear work, created once per run.
        /// </summary>
        internal static readonly Guid ClearDisplayWorkId = Guid.NewGuid();

        private readonly IParameterDisplayItemHelper displayItemHelper;
        private INumericDisplayView view;

        /// <summary>
        /// Initializes a new instance of this class. This should be done through NumericDisplayController.
        /// </summary>
        /// <param name="displayItemHelper">An IParameterDisplayItemHelper that handles the model logic.</param>
        public ClearDisplayController(IParameterDisplayItemHelper displayItemHelper)
        {
            this.displayItemHelper = displayItemHelper;
        }

        /// <summary>
        /// Clears the display items and resets the UI.
        /// </summary>
        public void Execute()
        {
            // The model is cleared first, so the view reset below never redraws stale items.
            this.displayItemHelper.Clear();
            // The view may be unset before SetView, in which case only the model is cleared.
            this.view?.ClearDisplay();
        }

        /// <summary>
        /// Sets the view. This should be done through NumericDisplayController.
        /// </summary>
        /// <param name="view">A INumericDisplayView.</param>
        public void SetView(INumericDisplayView view)
        {
            this.view = view;
        }
    }
}
