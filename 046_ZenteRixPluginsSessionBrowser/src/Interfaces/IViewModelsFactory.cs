/*
 * Contract for the factory that builds the session browser's view models: session sets and their
 * container, single sessions, associated sessions under a parent SessionViewModel, and recorder
 * mapping view models. Composite session view models come from three overloads, all taking the
 * container controller. One builds from a session summary plus a list of associated summaries to
 * load. Another builds from an existing composite session controller with a flag for adding a
 * recorder. The third builds from a recorder mapping model.
 */
using System.Collections.Generic;
using ZenteRix.Api.Core.Sessions;
using ZenteRix.Api.Data.Sessions;
using ZenteRix.Api.Model;
using ZenteRix.Api.Recorders;
using ZenteRix.Plugins.SessionBrowser.ViewModels;

namespace ZenteRix.Plugins.SessionBrowser.Interfaces
{
    internal interface IViewModelsFactory
    {
        AssociatedSessionViewModel CreateAssociatedSessionViewModel(ISessionSummary sessionSummary, IExtendedAssociateDetail associatedDetail, SessionViewModel parentSessionViewModel);

        ICompositeSessionViewModel CreateCompositeSessionViewModel(ICompositeSessionContainerController compositeSessionContainerController, ISessionSummary sessionSummary, IList<ISessionSummary> associatedToLoad);

        ICompositeSessionViewModel CreateCompositeSessionViewModel(ICompositeSessionContainerController compositeSessionContainerController, ICompositeSessionController compositeSessionController, bool canAddRecorderFromCompositeSession);

        ICompositeSessionViewModel CreateCompositeSessionViewModel(ICompositeSessionContainerController compositeSessionContainerController, RecorderMappingModel recorderMapping);

        RecorderMappingViewModel CreateRecorderBehaviourViewModel(IRecorder recorder, RecorderMappingModel model, CompositeSessionContainerIdentifier compositeSessionContainerIdentifier, CompositeSessionIdentifier compositeSessionIdentifier);

        ISessionSetsViewModel CreateSessionContainersViewModel();

        ISessionSetViewModel CreateSessionContainerViewModel(ICompositeSessionContainerController compositeSessionContainerController);

        SessionViewModel CreateSessionViewModel(ISessionController sessionController);
    }
}
