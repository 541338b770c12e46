namespace ZenteRix.Plugins.F1Timeline.Helpers
{
    using System;
    using Api.Core.Diagnostics;
    using Api.Data.Sessions;
    using Interfaces;
    using SELNEVO.Core;

    /// <summary>
    /// Provides default composite session compare mode setup
    /// </summary>
    /// <seealso cref="ICompositeSessionCompareModeSetupProvider" />
    internal class CompositeSessionCompareModeSetupProvider : ICompositeSessionCompareModeSetupProvider
    {
        private readonly ILogger logger;

        /// <summary>
        /// Initializes a new instance of the <see cref="CompositeSessionCompareModeSetupProvider"/> class.
        /// </summary>
        /// <param name="logger">The <see cref="ILogger"/></param>
        public CompositeSessionCompareModeSetupProvider(ILogger logger)
        {
            this.logger = logger;
        }

        /// <summary>
        /// Returns false, with SessionKey.Empty and lap 0, when no lap is under the current point;
        /// callers must not use the outputs then. compareMode may come back changed from FastestLap
        /// to Global.
        /// </summary>
        public bool Provide(ICompositeSessionController compositeSession, ref SessionCompareMode compareMode, out SessionKey sessionKey, out int lapId)
        {
            lapId = 0;
            sessionKey = SessionKey.Empty;

            var currentLap = compositeSession.GetLapUnderCurrentPoint();
            // Checked before the switch, so every mode, including CurrentLap and Custom, needs a
            // lap under the current point to succeed.
            if (currentLap == null)
            {
                this.logger.Trace($"SessionCompareService Setting Compare Set Options for {compositeSession.Identifier}, Mode={compareMode}, Current Lap is NULL");
                return false;
            }

            switch (compareMode)
            {
                case SessionCompareMode.Global:
                    sessionKey = currentLap.SessionKey;
                    lapId = currentLap.LapId;

                    break;
                case SessionCompareMode.FastestLap:
                    var fastestLap = compositeSession.GetFastestLap();
                    if (fastestLap == null)
                    {
                        // This theoretically should not happen as "GetLapUnderCurrentPoint" will return the fastest lap for FastestLap mode. But code analysis complains about this case so I have added this just in case.
                        compareMode = SessionCompareMode.Global;
                        sessionKey = currentLap.SessionKey;
                        lapId = currentLap.LapId;
                        break;
                    }

                    sessionKey = fastestLap.SessionKey;
                    lapId = fastestLap.LapId;
                    break;
                case SessionCompareMode.CurrentLap:
                // These modes leave sessionKey empty and lapId 0 but still return true.
                case SessionCompareMode.Custom:
                    break;
                default:
                    // An unknown mode throws instead of returning false, so adding a new enum
                    // member needs a case here.
                    throw new ArgumentOutOfRangeException(nameof(compareMode), compareMode, null);
            }

            this.logger.Trace($"SessionCompareService Setting Compare Set Options for {compositeSession.Identifier}, Mode={compareMode}, Current Lap={currentLap.Name}");
            return true;
        }
    }
}
