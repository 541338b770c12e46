/*
 * Immutable carrier for one parameter-data message: a session key and a map from name to
 * DashboardData.
 */
namespace ZenteRix.Plugins.Dashboard.Viewer.Communication.Messages
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using Models;

	internal sealed class ParameterDataMessage
	{
		private readonly string sessionKey;
		private readonly IDictionary<string, DashboardData> data;

		internal ParameterDataMessage(string sessionKey, IDictionary<string, DashboardData> data)
		{
			if (sessionKey == null)
			{
				throw new ArgumentNullException(nameof(sessionKey));
			}
			if (data == null)
			{
				throw new ArgumentNullException(nameof(data));
			}

			this.sessionKey = sessionKey;
			// The map is copied, so later changes to the caller's dictionary do not reach this
			// message. The copy returned by Data can still be modified.
			this.data = new Dictionary<string, DashboardData>(data);
		}

		public string SessionKey => this.sessionKey;

		public IDictionary<string, DashboardData> Data => this.data;

		public override string ToString()
		{
			// Each entry formats as "[key, value]", joined by "; ".
			return $"ParameterDataMessage({string.Join("; ", this.data)})";
		}
	}
}
