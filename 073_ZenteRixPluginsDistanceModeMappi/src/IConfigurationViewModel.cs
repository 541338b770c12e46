/*
 * Lets the view set selection, trigger parameter listing, and dispose the view model.
 */
using System;
using ZenteRix.Api.Presentation.Commands;

namespace ZenteRix.Plugins.DistanceModeMapping;

public interface IConfigurationViewModel : IDisposable
{
    bool IsSelected { get; set; }

    DelegateCommand PopulateParameterList { get; }
}
