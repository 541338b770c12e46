using System;
using PRIDETIX.SqlRace.Domain.Collections;

namespace PRIDETIX.SqlRace.Domain.Functions.Processors
{
	/// <summary>
	/// Processor for the SetLap method.
	/// </summary>
    internal sealed class SetLapProcessor
		: IProcessor
	{
		public double CurrentValue { get; private set; }

		/// <summary>
		/// Calculates the current value.
		/// </summary>
		public double Execute(IExecutionContext executionContext)
		{
			CurrentValue = 0.0;

			ILapCollection lapCollection = executionContext.Session.LapCollection;
			int count = lapCollection.Count;
			// get the current time stamp
			var today = DateTime.Now;
			var todayatMidnight = new DateTime(today.Year, today.Month, today.Day);
			// Ticks are 100 ns units, so multiplying by 100 gives nanoseconds since local
			// midnight; e.g. 1 s is 10,000,000 ticks, or 1e9 ns.
			long timestamp = (today.Ticks - todayatMidnight.Ticks) * 100; // convert to nanoseconds

			for (int i = 0; i < count; i++)
			{
				Lap lap = lapCollection[i];

#pragma warning disable CA1062

				// add a new lap if the timestamp lies within this lap
				if (lap.StartTime <= timestamp
					&& lap.EndTime >= timestamp)
				{
					// The new lap takes the next number after the matched lap; nothing is added if
					// no lap covers the current time.
					lapCollection.Add(new Lap(timestamp, (short)(lap.Number + 1),
						0, "Lap", true));
					break;	// as we have added a new lap, no need to continue with the loop
				}
#pragma warning restore CA1062
			}
			return CurrentValue;
		}
	}
}
