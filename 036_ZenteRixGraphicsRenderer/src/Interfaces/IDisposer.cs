/*
 * Add takes an IDisposable and returns an IDisposable.
 */
using System;

namespace ZenteRix.Graphics.Renderer.Interfaces
{
    internal interface IDisposer
    {
        #region Methods

        IDisposable Add(IDisposable disposable);

        #endregion
    }
}
