using System;

namespace SELNEVO.Configuration
{
	/// <summary>
	/// Lists configuration applications providing parameter logging configuration.
	/// </summary>
	public static class LoggingConfigurationApplications
	{
		/// <summary>
		/// The application name for CAN parameters.
		/// </summary>
		public const string CANParametersAppName = "CANP";

		/// <summary>
		/// The application description for CAN parameters.
		/// </summary>
		public const string CANParametersAppDescription = "CAN Parameters";

		/// <summary>
		/// The application name for input signal parameters.
		/// </summary>
		public const string InputSignalParametersAppName = "Input";

		/// <summary>
		/// The application description for input signal parameters.
		/// </summary>
		public const string InputSignalParametersAppDescription = "Input Signal Parameters";

		/// <summary>
		/// The application name for virtual parameters.
		/// </summary>
		public const string VirtualParametersAppName = "VIRT";

		/// <summary>
		/// The application description for virtual parameters.
		/// </summary>
		public const string VirtualParametersAppDescription = "Virtual Parameters";

		/// <summary>
		/// Determines whether the <paramref name="applicationName"/> is one of the configuration applications.
		/// </summary>
		public static bool IsLoggingConfigurationApplication(string applicationName)
		{
			// Null is rejected explicitly rather than being reported as not a configuration
			// application.
			if (applicationName == null) throw new ArgumentNullException(nameof(applicationName));

			// Matching is exact and case-sensitive: "virt" or "input" return false.
			switch (applicationName) {
				case CANParametersAppName:
				case InputSignalParametersAppName:
				case VirtualParametersAppName:
					return true;
				default:
					return false;
			}
		}
	}
}
