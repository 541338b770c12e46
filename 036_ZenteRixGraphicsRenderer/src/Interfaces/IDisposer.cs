using System;

namespace ZenteRix.Graphics.Renderer.Interfaces
{
    internal interface IDisposer
    {
        #region Methods

        /// <summary>
        /// Registers an object to be disposed later.
        /// </summary>
        /// <summary>
        /// Returns the disposable it was given.
        /// </summary>
        IDisposable Add(IDisposable disposable);

        #endregion
    }
}
