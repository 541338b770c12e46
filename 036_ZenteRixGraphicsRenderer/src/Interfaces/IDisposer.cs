using System;

namespace ZenteRix.Graphics.Renderer.Interfaces
{
    internal interface IDisposer
    {
        #region Methods

        /// <summary>
        /// Registers an object to be disposed later.
        /// </summary>
        void Add(IDisposable disposable);

        #endregion
    }
}
