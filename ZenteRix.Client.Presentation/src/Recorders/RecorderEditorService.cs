using System;
using System.Collections.Concurrent;
using Autofac;
using Autofac.Core;
using ZenteRix.Api.Presentation.Recorders;
using ZenteRix.Api.Presentation.ViewModels;
using ZenteRix.Api.Recorders;

namespace ZenteRix.Client.Presentation.Recorders
{
    /// <summary>
    /// <see cref="IRecorderEditorService"/>: the editor of a recorder is found by the recorder's registration id (the
    /// identifier its type was registered under) and resolved with the recorder as its argument.
    /// </summary>
    public sealed class RecorderEditorService : IRecorderEditorService
    {
        private readonly ILifetimeScope lifetimeScope;
        private readonly ConcurrentDictionary<Guid, (Type View, Type ViewModel, string Name)> editors =
            new ConcurrentDictionary<Guid, (Type View, Type ViewModel, string Name)>();

        public RecorderEditorService(ILifetimeScope lifetimeScope)
        {
            this.lifetimeScope = lifetimeScope;
        }

        public void Register<TView, TViewModel>(Guid recorderUniqueId, string name) where TViewModel : RecorderViewModelBase
        {
            editors[recorderUniqueId] = (typeof(TView), typeof(TViewModel), name);
        }

        public RecorderViewModelBase CreateViewModel(IRecorder recorder)
        {
            return TryGetEditor(recorder, out var editor)
                ? (RecorderViewModelBase)Resolve(editor.ViewModel, new TypedParameter(typeof(IRecorder), recorder))
                : null;
        }

        public object CreateView(IRecorder recorder)
        {
            return TryGetEditor(recorder, out var editor) ? Resolve(editor.View) : null;
        }

        /// <summary>
        /// Builds an editor type as registered (no module registers them), its constructor's services taken from the container.
        /// </summary>
        private object Resolve(Type type, params Parameter[] parameters)
        {
            var editorScope = lifetimeScope.BeginLifetimeScope(builder => builder.RegisterType(type).ExternallyOwned());
            return editorScope.Resolve(type, parameters);
        }

        private bool TryGetEditor(IRecorder recorder, out (Type View, Type ViewModel, string Name) editor)
        {
            editor = default;
            return Guid.TryParse(recorder.RegistrationId, out var id) && editors.TryGetValue(id, out editor);
        }
    }
}
