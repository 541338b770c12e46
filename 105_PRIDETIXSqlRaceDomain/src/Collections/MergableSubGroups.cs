namespace PRIDETIX.SqlRace.Domain.Collections;

using System.Collections.Generic;
using System.Collections.ObjectModel;

/// <summary>
/// Represents a list of lists that can be merged together; 
/// mainly used by the serialization infrastructure for <see cref="Lap"/> and <see cref="Session"/> for parameters, parameter groups and parameter overrides.
/// </summary>
public abstract class MergableSubGroups<T>
{
    /// <summary>
    /// The groups held directly by this instance, without the ones merged in through
    /// ConcatSubGroups.
    /// </summary>
    public abstract ReadOnlyCollection<T> SubGroups { get; }

    /// <summary>
    /// Gets the merged subgroups.
    /// </summary>
    /// <param name="subGroups">The other sub groups.</param>
    /// <returns>A flattened subgroup set.</returns>
    internal abstract IEnumerable<T> ConcatSubGroups(IEnumerable<T> subGroups);

    /// <summary>
    /// Sets the given sub-groups.
    /// <para/>
    /// This is for internal use only.
    /// </summary>
    /// <param name="subGroups">The sub groups.</param>
    internal abstract void SetSubGroups(IList<T> subGroups);
}
