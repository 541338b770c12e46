using System.Collections.Generic;
using System.Linq;

namespace SELNEVO.Configuration
{
	/// <summary>
	/// Provides query methods to traverse a <see cref="ParameterGroup"/> hierarchy.
	/// </summary>
	public static class TraversalExtensions
	{
		/// <summary>
		/// Returns all parameter groups found in the hierarchy of <paramref name="group"/>.
		/// </summary>
		/// <remarks>
		/// The order preserves the hierarchy in depth-first ordering: the parent group who collects all the children appears last.
		/// </remarks>
		public static IEnumerable<IParameterTreeGroup> TraverseParameterGroups(this IParameterTreeGroup group)
		{
			// Children are yielded before the group itself, giving post-order: for root R with
			// children A and B, the order is A, B, R.
			foreach (var child in group.GetChildParameterGroups().TraverseParameterGroups())
			{
				// Each nesting level adds one iterator layer, so deep trees cost time per item
				// proportional to depth and can exhaust the stack.
				yield return child;
			}
			// The parent comes last so consumers meet every descendant before the group that
			// contains it.
			yield return group;
		}

		/// <summary>
		/// Returns all parameter groups found in the hierarchy of <paramref name="groups"/>.
		/// </summary>
		/// <remarks>
		/// The order preserves the hierarchy in depth-first ordering. See also: <see cref="TraverseParameterGroups(IParameterTreeGroup)"/>.
		/// </remarks>
		public static IEnumerable<IParameterTreeGroup> TraverseParameterGroups(this IEnumerable<IParameterTreeGroup> groups) =>
			groups.SelectMany(TraverseParameterGroups);

		/// <summary>
		/// Returns all parameters found in the hierarchy of <paramref name="group"/>, ignoring duplicates.
		/// </summary>
		/// <remarks>
		/// The order preserves the hierarchy in depth-first ordering: parameters within a group are preserved in their declaration order;
		/// a parent group's parameters appear after all child group's parameters.
		/// </remarks>
		public static IEnumerable<Parameter> TraverseParameters(this IParameterTreeGroup group) =>
			group.TraverseParameterGroups().SelectMany(g => g.GetChildParameters()).Distinct(EqualityComparers.Parameter);

		/// <summary>
		/// Returns all parameters found in the hierarchy of <paramref name="groups"/>, ignoring duplicates.
		/// </summary>
		/// <remarks>
		/// The order preserves the hierarchy in depth-first ordering. See also: <see cref="TraverseParameters(IParameterTreeGroup)"/>.
		/// </remarks>
		public static IEnumerable<Parameter> TraverseParameters(this IEnumerable<IParameterTreeGroup> groups) =>
			groups.SelectMany(TraverseParameters).Distinct(EqualityComparers.Parameter);
	}
}
