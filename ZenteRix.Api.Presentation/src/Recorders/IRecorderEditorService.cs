using System;
using ZenteRix.Api.Presentation.ViewModels;
using ZenteRix.Api.Recorders;

namespace ZenteRix.Api.Presentation.Recorders
{
    /// <summary>
    /// The editors of the recorder types: a view and view model for each recorder type's identifier.
    /// </summary>
    public interface IRecorderEditorService
    {
        void Register<TView, TViewModel>(Guid recorderUniqueId, string name) where TViewModel : RecorderViewModelBase;

        /// <summary>
        /// The editor view model of the recorder; null when its type has no editor.
        /// </summary>
        RecorderViewModelBase CreateViewModel(IRecorder recorder);

        /// <summary>
        /// The editor view of the recorder; null when its type has no editor.
        /// </summary>
        object CreateView(IRecorder recorder);
    }
}
