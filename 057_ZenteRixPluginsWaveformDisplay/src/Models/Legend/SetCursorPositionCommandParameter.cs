#region Using directives

using ZenteRix.Api;
using SELNEVO.Core;
using ZenteRix.Api.Data;
#endregion

namespace ZenteRix.Plugins.WaveformDisplay.Models.Legend
{
    /// <summary>
    /// Defines the parameter object used when setting the cursor position.
    /// </summary>
    public struct SetCursorPositionCommandParameter
    {
        /// <summary>
        /// Carries the cursor target with the statistic level and the session it belongs to.
        /// </summary>
        public SetCursorPositionCommandParameter(long cursorTarget, StatisticLevel statisticLevel, CompositeSessionKey compositeSessionKey)
        {
            this.CursorTarget = cursorTarget;
            this.StatisticLevel = statisticLevel;
            this.CompositeSessionKey = compositeSessionKey;
        }

        /// <summary>
        /// Gets the cursor position in the session.
        /// </summary>
        /// <value>The cursor position in the session.</value>
        public long CursorTarget { get; }

        /// <summary>
        /// Gets the level of the statistic.
        /// </summary>
        /// <value>The level of the statistic.</value>
        public StatisticLevel StatisticLevel { get; }

        /// <summary>
        /// Gets the key to the composite session this statistic was rendered from.
        /// </summary>
        /// <value>The key to the composite session this statistic was rendered from.</value>
        public CompositeSessionKey CompositeSessionKey { get; }

    }
}
