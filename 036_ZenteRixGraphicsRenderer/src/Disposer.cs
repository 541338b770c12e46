/*
 * Collects disposables and, when disposed itself, disposes them last-added first, skipping null
 * entries.
 */
using ZenteRix.Api.Core.System;
using ZenteRix.Graphics.Renderer.Interfaces;
using System;
using System.Collections.Generic;

namespace ZenteRix.Graphics.Renderer
{
    internal sealed class Disposer : DisposableBase, IDisposer
    {
        private readonly List<IDisposable> disposables = new List<IDisposable>();

        /// <summary>
        /// Returns its argument so creation can be registered inline, e.g. field = disposer.Add(new
        /// X()); null entries and duplicates are stored as given.
        /// </summary>
        public IDisposable Add(IDisposable disposable)
        {
            disposables.Add(disposable);
            return disposable;
        }

        protected override void OnDisposeManagedResources()
        {
            for (int i = disposables.Count - 1; i >= 0; i--)
            {
                if (disposables[i] != null)
                {
                    disposables[i].Dispose();
                }
            }
        }
    }
}
