/*
 * Creates display sets, passing each one the logger, session service and signal bus this factory
 * was built with, so every set it makes shares those three services.
 */
using System.Diagnostics.CodeAnalysis;

using ZenteRix.Api.Core.Diagnostics;
using ZenteRix.Api.Core.Signals;
using ZenteRix.Api.Core.System;
using ZenteRix.Api.Data.Sessions;
using ZenteRix.Plugins.DisplaySetHelper.DisplaySets;
using ZenteRix.Plugins.DisplaySetHelper.Interfaces;

namespace ZenteRix.Plugins.DisplaySetHelper
{
    [ExcludeFromCodeCoverage]
    public sealed class DisplaySetFactory : IDisplaySetFactory
    {
        private readonly ILogger logger;
        private readonly ISessionService sessionService;
        private readonly ISignalBus signalBus;

        public DisplaySetFactory(ILogger logger, ISignalBus signalBus, ISessionService sessionService)
        {
            this.logger = logger;
            this.signalBus = signalBus;
            this.sessionService = sessionService;
        }

        public IDisplaySet Create()
        {
            // Every call builds a new set with its own identifier, and the factory keeps no
            // reference to it.
            return new DisplaySet(this.logger, this.sessionService, this.signalBus);
        }
    }
}
