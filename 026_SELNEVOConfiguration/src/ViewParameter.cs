/*
 * Presents several parameters as one Parameter. Every scalar property, HasChannels, HasFunction
 * and Function come from the first parameter, and only ChannelIds is merged across all inputs. The
 * merged channel list is built lazily on first access and cached.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace SELNEVO.Configuration
{
	/// <summary>
	/// Provides a merged view on multiple <see cref="Parameter"/>s as if they were one parameter.
	/// </summary>
	internal sealed class ViewParameter : Parameter
	{
		readonly Parameter primary;
		/// <summary>
		/// Built in Of as the union of every input's ChannelIds, compared with default uint
		/// equality and kept in first-seen order.
		/// </summary>
		readonly Lazy<IReadOnlyCollection<uint>> lazyChannelIds;

		/// <summary>
		/// Provides a merged view on multiple parameters.
		/// </summary>
		public static ViewParameter Of(ICollection<Parameter> parameters)
		{
			if (parameters == null) throw new ArgumentNullException(nameof(parameters));
			// At least one parameter is required because every delegated property reads primary;
			// unlike ViewApplication.Of, an empty input throws instead of returning null.
			if (parameters.Count == 0) throw new ArgumentOutOfRangeException("parameters must contain at least one parameter");

			// Example: a primary with channels {1, 2} and a second parameter with {2, 3} give {1,
			// 2, 3}. The list is fixed after the first read of ChannelIds.
			var lazyChannelIds = new Lazy<IReadOnlyCollection<uint>>(
				() => parameters.SelectMany(p => p.ChannelIds).Distinct().ToList().AsReadOnly());

			// The first element in enumeration order becomes primary, so its identifier, limits,
			// masks and conversion name are what callers see.
			return new ViewParameter(parameters.First(), lazyChannelIds);
		}

		ViewParameter(Parameter primary, Lazy<IReadOnlyCollection<uint>> lazyChannelIds)
		{
			this.primary = primary;
			this.lazyChannelIds = lazyChannelIds;
		}

		/// <inheritdoc/>
		public override ParameterType Type => primary.Type;

		/// <inheritdoc/>
		public override bool IsHidden => primary.IsHidden;

		/// <inheritdoc/>
		public override bool IsAvailable => primary.IsAvailable;

		/// <inheritdoc/>
		public override string Identifier => primary.Identifier;

		/// <inheritdoc/>
		public override string Name => primary.Name;

		/// <inheritdoc/>
		public override string Description => primary.Description;

		/// <inheritdoc/>
		public override string ApplicationName => primary.ApplicationName;

		/// <inheritdoc/>
		public override double MinimumValue => primary.MinimumValue;

		/// <inheritdoc/>
		public override double MaximumValue => primary.MaximumValue;

		/// <inheritdoc/>
		public override double WarningMinimumValue => primary.WarningMinimumValue;

		/// <inheritdoc/>
		public override double WarningMaximumValue => primary.WarningMaximumValue;

		/// <inheritdoc/>
		public override string FormatOverride => primary.FormatOverride;

		/// <inheritdoc/>
		public override string UnitOverride => primary.UnitOverride;

		/// <inheritdoc/>
		public override ByteOrder ByteOrder => primary.ByteOrder;

		/// <inheritdoc/>
		public override double OffsetValue => primary.OffsetValue;

		/// <inheritdoc/>
		public override uint DataBitMask => primary.DataBitMask;

		/// <inheritdoc/>
		public override uint ErrorBitMask => primary.ErrorBitMask;

		/// <inheritdoc/>
		public override short BitShift => primary.BitShift;

		/// <inheritdoc/>
		public override string ConversionName => primary.ConversionName;

		/// <inheritdoc/>
		public override bool HasChannels => primary.HasChannels;

		/// <inheritdoc/>
		public override IReadOnlyCollection<uint> ChannelIds => lazyChannelIds.Value;

		/// <inheritdoc/>
		public override bool HasFunction => primary.HasFunction;

		/// <inheritdoc/>
		public override ParameterFunction Function => primary.Function;
	}
}
