using System;
using ZenteRix.Api.Core.System;
using SharpDX.Direct2D1;
using SharpDX.Direct3D11;
using SharpDX.Direct3D9;
using SharpDX.DXGI;

namespace ZenteRix.Graphics.Renderer.DirectX
{
    internal abstract class DirectXBase : DisposableBase
    {
        #region Constructors

        protected DirectXBase()
        {
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Gives names like "Direct3DRenderer:vertexBuffer" so device objects can be told apart in
        /// debug output.
        /// </summary>
        public static string GenerateDebugName<TOwner>(string name)
        {
            return $"{typeof(TOwner).Name}:{name}";
        }

        protected void ClearResources()
        {
            disposer.Dispose();
        }

        protected void Init()
        {
            // If OnInit throws partway, the resources registered so far are disposed before the
            // exception is passed on.
            try
            {
                OnInit();
            }
            catch
            {
                ClearResources();
                throw;
            }
        }

        #endregion

        #region DisposableBase

        protected override void OnDisposeManagedResources()
        {
            ClearResources();
        }

        #endregion

        #region Protected Methods

        protected abstract void OnInit();

        /// <summary>
        /// Registers a device object owned by a class derived from DirectXBase so that it can be disposed once the object is no longer needed
        /// </summary>
        /// <typeparam name="TOwner">Should be concrete type of the owner class</typeparam>
        /// <param name="disposable">The object that will be disposed when the owner class is disposed</param>
        /// <param name="name">The name to assign to the disposable object for debugging purposes.</param>
        protected void RegisterResourceForDisposal<TOwner>(global::SharpDX.Direct3D11.Device disposable, string name)
        {
            disposable.DebugName = GenerateDebugName<TOwner>(name);
            disposer.Add(disposable);
        }

        protected void RegisterResourceForDisposal<TOwner>(global::SharpDX.Direct3D9.Resource disposable, string name)
        {
            disposable.DebugName = GenerateDebugName<TOwner>(name);
            disposer.Add(disposable);
        }

        protected void RegisterResourceForDisposal<TOwner>(global::SharpDX.Direct3D11.DeviceChild disposable, string name)
        {
            disposable.DebugName = GenerateDebugName<TOwner>(name);
            disposer.Add(disposable);
        }

        protected void RegisterResourceForDisposal<TOwner>(global::SharpDX.DXGI.DeviceChild disposable, string name)
        {
            disposable.DebugName = GenerateDebugName<TOwner>(name);
            disposer.Add(disposable);
        }

        /// <summary>
        /// Plain disposables are only registered for disposal; the name is not used here.
        /// </summary>
        protected void RegisterResourceForDisposal<TOwner>(IDisposable disposable, string name)
        {
            disposer.Add(disposable);
        }

        /// <summary>
        /// The forms the owners call: the debug name is given under the owner's concrete type, as
        /// <see cref="GenerateDebugName{TOwner}"/> does.
        /// </summary>
        protected void RegisterResourceForDisposal(global::SharpDX.Direct3D11.Device disposable, string name)
        {
            disposable.DebugName = $"{GetType().Name}:{name}";
            disposer.Add(disposable);
        }

        protected void RegisterResourceForDisposal(global::SharpDX.Direct3D9.Resource disposable, string name)
        {
            disposable.DebugName = $"{GetType().Name}:{name}";
            disposer.Add(disposable);
        }

        protected void RegisterResourceForDisposal(global::SharpDX.Direct3D11.DeviceChild disposable, string name)
        {
            disposable.DebugName = $"{GetType().Name}:{name}";
            disposer.Add(disposable);
        }

        protected void RegisterResourceForDisposal(global::SharpDX.DXGI.DeviceChild disposable, string name)
        {
            disposable.DebugName = $"{GetType().Name}:{name}";
            disposer.Add(disposable);
        }

        protected void RegisterResourceForDisposal(IDisposable disposable, string name)
        {
            disposer.Add(disposable);
        }

        #endregion

        #region Instance Fields

        private readonly Disposer disposer = new Disposer();

        #endregion
    }
}
