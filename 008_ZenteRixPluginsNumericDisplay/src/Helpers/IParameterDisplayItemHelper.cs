/*
 * Contract for the store of display items keyed by parameter instance identifier. It adds and
 * updates items from parameter controllers, applies sample values, removes items and pushes
 * results to the view.
 */
using System;
using System.Collections.Generic;
using ZenteRix.Api;
using ZenteRix.Api.Data.Parameters;
using ZenteRix.Api.Model;
using ZenteRix.Plugins.NumericDisplay.Models;
using static ZenteRix.Plugins.NumericDisplay.Models.StructHelper;
using AtlasColor = ZenteRix.Api.Core.AtlasColor;

namespace ZenteRix.Plugins.NumericDisplay.Helpers
{
    internal interface IParameterDisplayItemHelper
    {
        void Clear();
        bool Contains(Guid instanceIdentifier);
        void PerformSynchronisation();
        void ProcessParameter(IParameterController paramController);
        void RefreshView();
        /// <summary>
        /// RemoveParameterController calls this once per dequeued entry, then calls
        /// PerformSynchronisation and RefreshView after the queue empties.
        /// </summary>
        void RemoveParameterFromCollection(Guid instanceIdentifier);
        void UpdateParameterDisplayColour(IParameterController paramController);
        void UpdateParameterDisplayMaxMin(IParameterController paramController);
        void UpdateParameterDisplayName(IParameterController paramController);
        void UpdateParameterDisplayUnits(IParameterController paramController);
        /// <summary>
        /// Sample updates are keyed by identifier alone. The raw value, formatted text, status
        /// indicator and both range flags arrive in one call.
        /// </summary>
        void UpdateParameterSampleResultValues(Guid instanceIdentifier, double sampleValue, string formattedValue,
                                               string sampleStatusIndicator, bool isInCriticalRange,
                                               bool isInWarningRange);
        void UpdateParameterSelectedState(IParameterController paramController);
        void UpdateView();
        Dictionary<Guid, ParameterDisplayItem> Items { get; }
    }
}
