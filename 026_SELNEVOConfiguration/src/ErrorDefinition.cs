using SELNEVO.Configuration.Impl;

namespace SELNEVO.Configuration
{
	/// <summary>
	/// Represents an error code (bit) in a bitmask-based discrete error parameter.
	/// </summary>
	public abstract class ErrorDefinition
	{
		/// <summary>
		/// Gets the name of this error.
		/// </summary>
		public abstract string Name { get; }

		/// <summary>
		/// Gets the group this error belongs to.
		/// </summary>
		public abstract string Group { get; }

		/// <summary>
		/// Gets the name of the application owning this error.
		/// </summary>
		public abstract string ApplicationName { get; }

		/// <summary>
		/// Gets optional description of this error.
		/// </summary>
		public abstract string Description { get; }

		/// <summary>
		/// Gets the identifier of the parameter contributing to current state of this error.
		/// </summary>
		public abstract string CurrentErrorIdentifier { get; }

		/// <summary>
		/// Gets the identifier of the parameter contributing to logged state of this error.
		/// </summary>
		public abstract string LoggedErrorIdentifier { get; }

		/// <summary>
		/// Gets the error bit (0-31).
		/// </summary>
		public abstract byte Bit { get; }

		/// <summary>
		/// Creates an immutable <see cref="ErrorDefinition"/>.
		/// </summary>
		public static ErrorDefinition Create(
			string name, string description, string group, string applicationName,
			string currentErrorIdentifier, string loggedErrorIdentifier, byte bit) =>
			new ErrorDefinitionImpl(name, description, group, applicationName, currentErrorIdentifier, loggedErrorIdentifier, bit);
	}
}
