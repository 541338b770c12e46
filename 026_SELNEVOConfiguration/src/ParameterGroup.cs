using System.Collections.Generic;
using SELNEVO.Configuration.Impl;

namespace SELNEVO.Configuration
{
	/// <summary>
	/// First-class OCS system object.
	/// </summary>
	public abstract class ParameterGroup : IParameterTreeGroup
	{
		/// <summary>
		/// Gets the identifier of this parameter group for the associated configuration application.
		/// </summary>
		public abstract string Identifier { get; }

		/// <summary>
		/// Gets the (optional) group description.
		/// </summary>
		public abstract string Description { get; }

		/// <summary>
		/// Gets child parameter groups.
		/// </summary>
		public abstract IReadOnlyCollection<ParameterGroup> GetChildParameterGroups();

		/// <summary>
		/// Gets child parameter configurations.
		/// </summary>
		public abstract IReadOnlyCollection<Parameter> GetChildParameters();

		/// <summary>
		/// Creates an immutable <see cref="ParameterGroup"/>.
		/// </summary>
		public static ParameterGroup Create(
			string identifier, string description, IList<ParameterGroup> childParameterGroups,
			IList<Parameter> childParameters) =>
			new ParameterGroupImpl(identifier, description, childParameterGroups, childParameters);
	}
}
