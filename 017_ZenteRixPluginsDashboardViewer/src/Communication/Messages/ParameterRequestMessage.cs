/*
 * Holds the list of parameter names the client asks the server to send.
 */
namespace ZenteRix.Plugins.Dashboard.Viewer.Communication.Messages
{
	using System;
	using System.Collections.Generic;

	internal sealed class ParameterRequestMessage
	{
		private readonly IList<string> parameters;

		public ParameterRequestMessage(IEnumerable<string> parameters)
		{
			if (parameters == null)
			{
				throw new ArgumentNullException(nameof(parameters));
			}

			// The constructor copies the input and wraps it as read-only. Changes to the source do
			// not show here, and writes through Parameters throw NotSupportedException.
			this.parameters = new List<string>(parameters).AsReadOnly();
		}

		public IList<string> Parameters => this.parameters;

		public override string ToString()
		{
			return $"ParameterRequestMessage(Parameters: {string.Join(", ", this.parameters)})";
		}
	}
}
