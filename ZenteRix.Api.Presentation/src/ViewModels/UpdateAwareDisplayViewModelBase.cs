using System;
using System.Collections.Concurrent;
using System.Runtime.CompilerServices;
using System.Windows.Media;
using ZenteRix.Api.Core.Diagnostics;
using ZenteRix.Api.Core.Signals;
using ZenteRix.Api.Data.Parameters;
using ZenteRix.Api.Data.Sessions;
using ZenteRix.Api.Diagnostics;
using ZenteRix.Api.Presentation.CommonDisplayProperties.DisplayPropertyOptions;
using ZenteRix.Api.Presentation.Dialogs;
using ZenteRix.Api.Presentation.Displays;
using ZenteRix.Api.Presentation.Extensions;
using ZenteRix.Api.Presentation.Menu;
using ZenteRix.Api.Presentation.ParameterProperties;
using ZenteRix.Api.Presentation.Workbooks;

namespace ZenteRix.Api.Presentation.ViewModels
{
    /// <summary>
    /// A display view model refreshed by the update loop: while the display retrieves data, once every
    /// <see cref="AutoDataRefreshRateHz"/> period the actions handed to <see cref="Update"/> run, then
    /// <see cref="OnUpdate"/>.
    /// </summary>
    public abstract class UpdateAwareDisplayViewModelBase : DisplayViewModelBase, IUpdateable
    {
        private readonly ConcurrentQueue<Action> pendingUpdates = new ConcurrentQueue<Action>();
        private readonly IUpdateLoop updateLoop;
        private TimeSpan sinceLastUpdate;

        protected UpdateAwareDisplayViewModelBase(IComponentResolver componentResolver)
            : base(componentResolver)
        {
            updateLoop = componentResolver.Resolve<IUpdateLoop>();
            updateLoop.Register(this, GetType().Name);
        }

        public virtual AutoDataRefreshRatesHz AutoDataRefreshRateHz
        {
            get => GetPropertyValue(AutoDataRefreshRatesHz.TenHertz);
            set => SetPropertyValue(AutoDataRefreshRateHz, value);
        }

        void IUpdateable.Update(TimeSpan elapsedTime)
        {
            if (IsDisposed || !ShouldRetrieveData)
            {
                return;
            }

            sinceLastUpdate += elapsedTime;
            if (sinceLastUpdate < AutoDataRefreshRateHz.ConvertToTimeSpan())
            {
                return;
            }

            sinceLastUpdate = TimeSpan.Zero;
            while (pendingUpdates.TryDequeue(out var action))
            {
                action();
            }

            OnUpdate();
        }

        /// <summary>
        /// Runs the action on the next refresh, before <see cref="OnUpdate"/>.
        /// </summary>
        protected void Update(Action action)
        {
            pendingUpdates.Enqueue(action);
        }

        /// <summary>
        /// The display's refresh, once a refresh period while it retrieves data.
        /// </summary>
        protected abstract void OnUpdate();

        protected override void OnDisposeManagedResources()
        {
            updateLoop.Unregister(this);
            base.OnDisposeManagedResources();
        }
    }
}
