using System.Collections.Generic;
using System.Text.RegularExpressions;
using SELNEVO.Configuration.Impl;

namespace SELNEVO.Configuration
{
	/// <summary>
	/// Represents an event defined in the system.
	/// </summary>
	public abstract class EventDefinition
	{
		/// <summary>
		/// Gets the event identifier.
		/// </summary>
		public abstract int Id { get; }

		/// <summary>
		/// Gets the event description.
		/// </summary>
		/// <remarks>
		/// May contain a <see cref="IdCode"/>.
		/// </remarks>
		public abstract string Description { get; }

		/// <summary>
		/// Gets the name of the application owning this event.
		/// </summary>
		public abstract string ApplicationName { get; }

		/// <summary>
		/// Gets the priority of the event.
		/// </summary>
		public abstract EventPriority Priority { get; }

		/// <summary>
		/// Gets a list of conversion names to be be applied to arguments of the event.
		/// </summary>
		public abstract IReadOnlyList<string> ConversionNames { get; }

		/// <summary>
		/// Matches a leading "CODE:SUFFIX" form and captures CODE, e.g. "FF70:ERF" gives "FF70".
		/// </summary>
		static readonly Regex IdCodePattern1 =
			new Regex(@"^([\w-]+):[\w-]+", RegexOptions.Compiled | RegexOptions.ECMAScript);

		/// <summary>
		/// Matches a leading "CODE [TAG] WORD" form and captures CODE; ECMAScript mode limits \w to
		/// ASCII letters, digits and underscore.
		/// </summary>
		static readonly Regex IdCodePattern2 =
			new Regex(@"^([\w-]+(?:\s+[\w-]+)*)\s+\[[\w-]+\]\s+[\w-]+", RegexOptions.Compiled | RegexOptions.ECMAScript);

		string TryExtractIdCode(string input)
		{
			// A null description yields no code, so IdCode falls back to the composed form.
			if (input == null) return null;

			// The colon form is tried first; its result wins even when the second form would also
			// match.
			var match = IdCodePattern1.Match(input);
			if (match.Success) return match.Groups[1].Value;

			match = IdCodePattern2.Match(input);
			if (match.Success) return match.Groups[1].Value;

			return null;
		}

		/// <summary>
		/// Creates an immutable <see cref="EventDefinition"/>.
		/// </summary>
		public static EventDefinition Create(
			int id, string description, string applicationName, EventPriority priority,
			IList<string> conversionNames, string idCode = null) =>
			new EventDefinitionImpl(id, description, applicationName, priority, conversionNames, idCode);

		/// <summary>
		/// Gets the identifying code for this event.
		/// </summary>
		/// <remarks>
		/// Legacy events carry a string like "DEED STATION [PASS] ACQ" or "FF70:ERF" within the description field.
		/// That code is extracted if present, otherwise the code composes of the numeric ID and application name: "0104:CNTR".
		/// </remarks>
		public virtual string IdCode => TryExtractIdCode(Description) ?? Id.ToString("X4") + ":" + ApplicationName;
	}
}
