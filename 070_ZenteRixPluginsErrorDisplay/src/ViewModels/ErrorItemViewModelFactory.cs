/*
 * Builds an ErrorItemViewModel from an error's data. Each key/value pair of its status time series
 * becomes one ErrorTimeSeriesItem, and the view model does the ordering itself.
 */
using System.Linq;
using ZenteRix.Api.Data.Errors;
using ZenteRix.Plugins.ErrorDisplay.Models;
using SELNEVO.Core;

namespace ZenteRix.Plugins.ErrorDisplay.ViewModels
{
    internal class ErrorItemViewModelFactory
    {
        public ErrorItemViewModel Create(CompositeSessionKey key, ErrorData errorData,
            CurrentLapTime currentTime)
        {
            return new ErrorItemViewModel(key, currentTime, errorData.Name, errorData.Description, errorData.GroupName, errorData.TimeStamp,
                errorData.StatusTimeseries.Select(kvp => new ErrorTimeSeriesItem(kvp.Key, kvp.Value)));
        }
    }
}
