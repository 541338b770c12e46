/*
 * One live session row that has a string key, selected and stale flags, and a read-only list of
 * parameter data view models.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

using ZenteRix.Api;
using ZenteRix.Api.Presentation.ViewModels;

namespace ZenteRix.Plugins.Dashboard.Viewer.Interfaces.ViewModels
{
    internal interface ILiveSessionViewModel : IViewModel, INotifyPropertyChanged, IDisposable
    {
        /// <summary>
        /// Parameter data can be looked up by position, by parameter name string, or by Guid key.
        /// </summary>
        IParameterDataViewModel this[int index] { get; }

        IParameterDataViewModel this[string parameterName] { get; }

        IParameterDataViewModel this[Guid key] { get; }

        bool IsSelected { get; set; }
        bool IsStale { get; set; }
        string Key { get; set; }
        IReadOnlyList<IParameterDataViewModel> ParameterDataViewModels { get; }
    }
}
