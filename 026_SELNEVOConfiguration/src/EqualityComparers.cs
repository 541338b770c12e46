using System.Collections.Generic;

namespace SELNEVO.Configuration
{
	/// <summary>
	/// Predefined <see cref="IEqualityComparer{T}"/> implementations.
	/// </summary>
	public static class EqualityComparers
	{
		/// <summary>
		/// Defines equality for <see cref="Application"/> based on <see cref="Application.Name"/>.
		/// </summary>
		public static readonly IEqualityComparer<Application> Application = new ApplicationComparer();

		/// <summary>
		/// Defines equality for <see cref="ParameterGroup"/> based on <see cref="IParameterTreeGroup.Identifier"/>.
		/// </summary>
		public static readonly IEqualityComparer<ParameterGroup> ParameterGroup = new ParameterGroupComparer();

		/// <summary>
		/// Defines equality for <see cref="IParameterTreeGroup"/> based on <see cref="IParameterTreeGroup.Identifier"/>.
		/// </summary>
		public static readonly IEqualityComparer<IParameterTreeGroup> ParameterTreeGroup = new ParameterGroupComparer();

		/// <summary>
		/// Defines equality for <see cref="Parameter"/> based on <see cref="Parameter.Identifier"/>.
		/// </summary>
		public static readonly IEqualityComparer<Parameter> Parameter = new ParameterComparer();

		/// <summary>
		/// Defines equality for <see cref="Channel"/> based on <see cref="Channel.Id"/>.
		/// </summary>
		public static readonly IEqualityComparer<Channel> Channel = new ChannelComparer();

		/// <summary>
		/// Defines equality for <see cref="Conversion"/> based on <see cref="Conversion.Name"/>.
		/// </summary>
		public static readonly IEqualityComparer<Conversion> Conversion = new ConversionNameComparer<Conversion>();

		/// <summary>
		/// Defines equality for <see cref="RationalConversion"/> based on <see cref="RationalConversion.Name"/>.
		/// </summary>
		public static readonly IEqualityComparer<RationalConversion> RationalConversion = new ConversionNameComparer<RationalConversion>();

		/// <summary>
		/// Defines equality for <see cref="TableConversion"/> based on <see cref="TableConversion.Name"/>.
		/// </summary>
		public static readonly IEqualityComparer<TableConversion> TableConversion = new ConversionNameComparer<TableConversion>();

		/// <summary>
		/// Defines equality for <see cref="TextConversion"/> based on <see cref="TextConversion.Name"/>.
		/// </summary>
		public static readonly IEqualityComparer<TextConversion> TextConversion = new ConversionNameComparer<TextConversion>();

		/// <summary>
		/// Defines equality for <see cref="FormulaConversion"/> based on <see cref="FormulaConversion.Name"/>.
		/// </summary>
		public static readonly IEqualityComparer<FormulaConversion> FormulaConversion = new ConversionNameComparer<FormulaConversion>();

		/// <summary>
		/// Defines equality for <see cref="ErrorDefinition"/> based on <see cref="ErrorDefinition.Name"/>.
		/// </summary>
		public static readonly IEqualityComparer<ErrorDefinition> ErrorDefinition = new ErrorDefinitionComparer();

		/// <summary>
		/// Defines equality for <see cref="EventDefinition"/> based on <see cref="EventDefinition.Id"/>.
		/// </summary>
		public static readonly IEqualityComparer<EventDefinition> EventDefinition = new EventDefinitionComparer();

		/// <summary>
		/// Equal when both names match, so two null applications are equal; GetHashCode assumes a
		/// non-null Name and throws on null.
		/// </summary>
		sealed class ApplicationComparer : IEqualityComparer<Application>
		{
			public bool Equals(Application x, Application y) => string.Equals(x?.Name, y?.Name);

			public int GetHashCode(Application obj) => obj.Name.GetHashCode();
		}

		/// <summary>
		/// Shared by the ParameterGroup and ParameterTreeGroup fields, which works because
		/// IEqualityComparer is contravariant in T.
		/// </summary>
		sealed class ParameterGroupComparer : IEqualityComparer<IParameterTreeGroup>
		{
			public bool Equals(IParameterTreeGroup x, IParameterTreeGroup y) => string.Equals(x?.Identifier, y?.Identifier);

			/// <summary>
			/// Throws on a null Identifier, while Equals treats two null identifiers as equal.
			/// </summary>
			public int GetHashCode(IParameterTreeGroup obj) => obj.Identifier.GetHashCode();
		}

		sealed class ParameterComparer : IEqualityComparer<Parameter>
		{
			public bool Equals(Parameter x, Parameter y) => string.Equals(x?.Identifier, y?.Identifier);

			public int GetHashCode(Parameter obj) => obj.Identifier.GetHashCode();
		}

		sealed class ChannelComparer : IEqualityComparer<Channel>
		{
			/// <summary>
			/// Id is compared with lifted equality, so a null channel equals another null channel
			/// and differs from any non-null one.
			/// </summary>
			public bool Equals(Channel x, Channel y) => x?.Id == y?.Id;

			/// <summary>
			/// The cast keeps the low 32 bits of Id, so ids differing only above them share a hash
			/// and are then told apart by Equals.
			/// </summary>
			public int GetHashCode(Channel obj) => (int)obj.Id;
		}

		sealed class ConversionNameComparer<T> : IEqualityComparer<T> where T : Conversion
		{
			/// <summary>
			/// The cast to Conversion lets the null-conditional work for any T constrained to
			/// Conversion; only Name is compared, so conversions of different kinds with one name
			/// are equal.
			/// </summary>
			public bool Equals(T x, T y) => string.Equals((x as Conversion)?.Name, (y as Conversion)?.Name);

			public int GetHashCode(T obj) => obj.Name.GetHashCode();
		}

		sealed class ErrorDefinitionComparer : IEqualityComparer<ErrorDefinition>
		{
			/// <summary>
			/// Group, Name and ApplicationName must all match, so one error name may appear in
			/// several groups or applications.
			/// </summary>
			public bool Equals(ErrorDefinition x, ErrorDefinition y) =>
				string.Equals(x?.Group, y?.Group) &&
				string.Equals(x?.Name, y?.Name) &&
				string.Equals(x?.ApplicationName, y?.ApplicationName);

			/// <summary>
			/// ApplicationName is left out of the hash, so definitions differing only by
			/// application share a hash but stay unequal; either null Group or Name throws.
			/// </summary>
			public int GetHashCode(ErrorDefinition obj) => obj.Group.GetHashCode() ^ obj.Name.GetHashCode();
		}

		sealed class EventDefinitionComparer : IEqualityComparer<EventDefinition>
		{
			/// <summary>
			/// Id alone is not identity: ApplicationName and the derived IdCode must also match.
			/// </summary>
			public bool Equals(EventDefinition x, EventDefinition y) =>
				x?.Id == y?.Id &&
				string.Equals(x?.ApplicationName, y?.ApplicationName) &&
				string.Equals(x?.IdCode, y?.IdCode);

			/// <summary>
			/// Hashing by Id alone is consistent with Equals because equal definitions always have
			/// equal Id.
			/// </summary>
			public int GetHashCode(EventDefinition obj) => obj.Id;
		}
	}
}
