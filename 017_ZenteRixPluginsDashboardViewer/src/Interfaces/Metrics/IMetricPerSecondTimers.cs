/*
 * Per-second message timers. Initialise is called only when metrics are enabled.
 */
namespace ZenteRix.Plugins.Dashboard.Viewer.Interfaces.Metrics
{
	using System;

    internal interface IMetricPerSecondTimers : IDisposable
	{
		void IncrementMessageReceivedCount();

		void Initialise();
	}
}
