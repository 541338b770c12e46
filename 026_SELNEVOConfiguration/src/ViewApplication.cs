/*
 * Merges several applications into one Application. Name, Description, Identity and RdaInfo come
 * from the first application, while every content collection is a de-duplicated union across all
 * of them. Each union sits in a Lazy built by Of, so the applications are enumerated only when a
 * getter is first called, and the result is cached afterwards. Duplicates are found with the
 * EqualityComparers instances, and Distinct keeps the first occurrence, so an earlier
 * application's object wins.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace SELNEVO.Configuration
{
	/// <summary>
	/// Provides a merged view on multiple <see cref="Application"/>s as if they were one application.
	/// </summary>
	internal class ViewApplication : Application
	{
		/// <summary>
		/// Source of the identity-like properties; the other applications contribute only to the
		/// merged collections.
		/// </summary>
		readonly Application primary;
		/// <summary>
		/// Each Lazy field holds one merged read-only list. Its factory runs on the first Value
		/// access and the list is then reused, so later changes to the input applications are not
		/// seen.
		/// </summary>
		readonly Lazy<IReadOnlyCollection<ParameterGroup>> lazyChildParameterGroups;
		readonly Lazy<IReadOnlyCollection<Parameter>> lazyChildParameters;
		readonly Lazy<IReadOnlyCollection<Parameter>> lazyParameters;
		readonly Lazy<IReadOnlyCollection<Channel>> lazyChannels;
		readonly Lazy<IReadOnlyCollection<Conversion>> lazyConversions;
		readonly Lazy<IReadOnlyCollection<ErrorDefinition>> lazyErrorDefinitions;
		readonly Lazy<IReadOnlyCollection<EventDefinition>> lazyEventDefinitions;

		/// <summary>
		/// Provides a merged view on multiple applications: parameter groups, parameters, channels, conversions, error and event definitions.
		/// </summary>
		public static ViewApplication Of(ICollection<Application> applications)
		{
			if (applications == null) throw new ArgumentNullException(nameof(applications));
			// An empty input yields null rather than a view, so callers must check the result;
			// ViewParameter.Of throws instead.
			if (applications.Count == 0) return null;

			// Example: if applications A and B both have a top-level group with Identifier "G",
			// only A's group object is kept and B's other groups follow A's. Children of the kept
			// group are not merged with B's.
			var lazyChildParameterGroups = new Lazy<IReadOnlyCollection<ParameterGroup>>(() =>
				applications.SelectMany(a => a.GetChildParameterGroups()).Distinct(EqualityComparers.ParameterGroup).ToList().AsReadOnly());
			var lazyChildParameters = new Lazy<IReadOnlyCollection<Parameter>>(() =>
				applications.SelectMany(a => a.GetChildParameters()).Distinct(EqualityComparers.Parameter).ToList().AsReadOnly());
			var lazyParameters = new Lazy<IReadOnlyCollection<Parameter>>(() =>
				applications.SelectMany(a => a.GetParameters()).Distinct(EqualityComparers.Parameter).ToList().AsReadOnly());
			var lazyChannels = new Lazy<IReadOnlyCollection<Channel>>(() =>
				applications.SelectMany(a => a.GetChannels()).Distinct(EqualityComparers.Channel).ToList().AsReadOnly());
			var lazyConversions = new Lazy<IReadOnlyCollection<Conversion>>(() =>
				applications.SelectMany(a => a.GetConversions()).Distinct(EqualityComparers.Conversion).ToList().AsReadOnly());
			// Error definitions collapse only when Group, Name and ApplicationName all match.
			// Events collapse only when Id, ApplicationName and IdCode match, so same-named items
			// from different applications both survive.
			var lazyErrorDefinitions = new Lazy<IReadOnlyCollection<ErrorDefinition>>(() =>
				applications.SelectMany(a => a.GetErrorDefinitions()).Distinct(EqualityComparers.ErrorDefinition).ToList().AsReadOnly());
			var lazyEventDefinitions = new Lazy<IReadOnlyCollection<EventDefinition>>(() =>
				applications.SelectMany(a => a.GetEventDefinitions()).Distinct(EqualityComparers.EventDefinition).ToList().AsReadOnly());

			// First() follows the collection's enumeration order, so the caller picks the
			// application that supplies the identity by putting it first.
			return new ViewApplication(applications.First(),
				lazyChildParameterGroups, lazyChildParameters, lazyParameters,
				lazyChannels, lazyConversions, lazyErrorDefinitions, lazyEventDefinitions);
		}

		ViewApplication(Application primary,
			Lazy<IReadOnlyCollection<ParameterGroup>> lazyChildParameterGroups,
			Lazy<IReadOnlyCollection<Parameter>> lazyChildParameters,
			Lazy<IReadOnlyCollection<Parameter>> lazyParameters,
			Lazy<IReadOnlyCollection<Channel>> lazyChannels,
			Lazy<IReadOnlyCollection<Conversion>> lazyConversions,
			Lazy<IReadOnlyCollection<ErrorDefinition>> lazyErrorDefinitions,
			Lazy<IReadOnlyCollection<EventDefinition>> lazyEventDefinitions)
		{
			this.primary = primary;
			this.lazyChildParameterGroups = lazyChildParameterGroups;
			this.lazyChildParameters = lazyChildParameters;
			this.lazyParameters = lazyParameters;
			this.lazyChannels = lazyChannels;
			this.lazyConversions = lazyConversions;
			this.lazyErrorDefinitions = lazyErrorDefinitions;
			this.lazyEventDefinitions = lazyEventDefinitions;
		}

		/// <inheritdoc/>
		public override string Name => primary.Name;

		/// <inheritdoc/>
		public override string Description => primary.Description;

		/// <inheritdoc/>
		public override ApplicationIdentity Identity => primary.Identity;

		/// <inheritdoc/>
		public override ApplicationRda RdaInfo => primary.RdaInfo;

		/// <inheritdoc/>
		public override IReadOnlyCollection<ParameterGroup> GetChildParameterGroups() => lazyChildParameterGroups.Value;

		/// <inheritdoc/>
		public override IReadOnlyCollection<Parameter> GetChildParameters() => lazyChildParameters.Value;

		/// <inheritdoc/>
		public override IReadOnlyCollection<Parameter> GetParameters() => lazyParameters.Value;

		/// <inheritdoc/>
		public override IReadOnlyCollection<Channel> GetChannels() => lazyChannels.Value;

		/// <inheritdoc/>
		public override IReadOnlyCollection<Conversion> GetConversions() => lazyConversions.Value;

		/// <inheritdoc/>
		public override IReadOnlyCollection<ErrorDefinition> GetErrorDefinitions() => lazyErrorDefinitions.Value;

		/// <inheritdoc/>
		public override IReadOnlyCollection<EventDefinition> GetEventDefinitions() => lazyEventDefinitions.Value;
	}
}
