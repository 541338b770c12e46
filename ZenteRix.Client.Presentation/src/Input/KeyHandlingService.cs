using System;
using System.Collections.Generic;
using System.Linq;
using ZenteRix.Api.Presentation.Input;

namespace ZenteRix.Client.Presentation.Input
{
    /// <summary>
    /// <see cref="IKeyHandlingService"/>: the key command handlers and preview handlers of one view model, which the
    /// <see cref="KeyHandlingManager"/> calls; disposing it takes them out of the key handling.
    /// </summary>
    internal sealed class KeyHandlingService : IKeyHandlingService
    {
        private readonly object sync = new object();
        private readonly List<(Guid CommandId, EventHandler<KeyInputInfo> Handler, bool IsGlobal, bool IsSingleDisplay)> handlers =
            new List<(Guid, EventHandler<KeyInputInfo>, bool, bool)>();
        private readonly Action<KeyHandlingService> remove;
        private bool isDisposed;

        public KeyHandlingService(Guid viewModelId, Action<KeyHandlingService> remove)
        {
            ViewModelId = viewModelId;
            this.remove = remove;
        }

        public event EventHandler<KeyInputInfo> PreviewKeyHandler;

        public Guid ViewModelId { get; }

        public void RegisterKeyInputHandler(Guid commandId, EventHandler<KeyInputInfo> handler)
        {
            RegisterKeyInputHandler(commandId, handler, false);
        }

        public void RegisterKeyInputHandler(Guid commandId, EventHandler<KeyInputInfo> handler, bool isGlobal)
        {
            lock (sync)
            {
                handlers.Add((commandId, handler, isGlobal, false));
            }
        }

        public void RegisterSingleDisplayKeyInputHandler(Guid commandId, EventHandler<KeyInputInfo> handler)
        {
            RegisterSingleDisplayKeyInputHandler(commandId, handler, false);
        }

        public void RegisterSingleDisplayKeyInputHandler(Guid commandId, EventHandler<KeyInputInfo> handler, bool isGlobal)
        {
            lock (sync)
            {
                handlers.Add((commandId, handler, isGlobal, true));
            }
        }

        public void Dispose()
        {
            lock (sync)
            {
                if (isDisposed)
                {
                    return;
                }

                isDisposed = true;
                handlers.Clear();
            }

            PreviewKeyHandler = null;
            remove(this);
        }

        internal void RaisePreviewKey(object sender, KeyInputInfo keyInputInfo)
        {
            PreviewKeyHandler?.Invoke(sender, keyInputInfo);
        }

        /// <summary>
        /// Runs the handlers of the command (the non-global ones only for a key from the main window, a single display's
        /// only for a key pressed in that display); true when a global one ran or the key was pressed in this service's
        /// view model, so that a key that other view models' handlers only look at still reaches the focused element.
        /// </summary>
        internal bool RunCommand(Guid commandId, KeyInputInfo keyInputInfo, bool isFromMainWindow)
        {
            List<(Guid CommandId, EventHandler<KeyInputInfo> Handler, bool IsGlobal, bool IsSingleDisplay)> matching;
            lock (sync)
            {
                matching = handlers.Where(h => h.CommandId == commandId && (h.IsGlobal || isFromMainWindow) && (!h.IsSingleDisplay || keyInputInfo.ViewModelId == ViewModelId))
                    .ToList();
            }

            foreach (var match in matching)
            {
                match.Handler(this, keyInputInfo);
            }

            return matching.Any(h => h.IsGlobal || keyInputInfo.ViewModelId == ViewModelId);
        }
    }
}
