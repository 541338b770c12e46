/*
 * Contract for a disposable view model of a recorder mapping that raises PropertyChanged. It
 * exposes the recorder, its name, colour, state and mode, the RecorderMappingModel and a
 * PromoteToPrimary flag. UpdateCompositeSession takes a composite session identifier.
 */
using System;
using System.ComponentModel;
using ZenteRix.Api.Core;
using ZenteRix.Api.Core.Sessions;
using ZenteRix.Api.Data.DataSource;
using ZenteRix.Api.Model;
using ZenteRix.Api.Recorders;

namespace ZenteRix.Plugins.SessionBrowser.ViewModels
{
    internal interface IRecorderMappingViewModel : IDisposable
    {
        event PropertyChangedEventHandler PropertyChanged;

        RecorderMode Mode { get; set; }

        RecorderMappingModel Model { get; }

        bool PromoteToPrimary { get; set; }

        IRecorder Recorder { get; }

        AtlasColor RecorderColor { get; set; }

        string RecorderName { get; }

        DataSourceState RecorderState { get; }

        void UpdateCompositeSession(CompositeSessionIdentifier instanceIdentifier);

        void UpdateRecorderState();
    }
}
