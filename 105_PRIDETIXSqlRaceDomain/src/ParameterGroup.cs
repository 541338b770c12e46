using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using PRIDETIX.SqlRace.Domain.Collections;

namespace PRIDETIX.SqlRace.Domain
{
    /// <summary>
    ///     This class defines a parameter group.  This can be used to create arbitary parameter groups in a session, that may or may not be linked to the layout.
    ///     This can therefore be used to group parameters paramters with similar characteristics together.
    /// </summary>
    public class ParameterGroup : MergableSubGroups<ParameterGroup>
    {
        /// <summary>
        ///     The identifier of this parameter group.
        /// </summary>
        private readonly string identifier;

        /// <summary>
        ///     The description of this parameter group.
        /// </summary>
        private readonly string description;

        /// <summary>
        ///     List of sub parameter groups.
        /// </summary>
        private IList<ParameterGroup> subGroups;

        /// <summary>
        ///     List of sub parameters group identifiers.
        /// </summary>
        private IList<string> subGroupIdentifiers;

        /// <summary>
        ///     Creates a new instance of a parameter group using the specified identifier as both the identifier and description
        /// </summary>
        /// <param name="identifier">The identifier of this parameter group.</param>
        public ParameterGroup(string identifier)
            : this(identifier, identifier, new List<string>())
        {
        }

        /// <summary>
        ///     Creates a new instance of a parameter group with the specified identifier and description
        /// </summary>
        /// <param name="identifier">The identifier of this parameter group.</param>
        /// <param name="description">The description of this parameter group.</param>
        public ParameterGroup(string identifier, string description)
            : this(identifier, description, new List<string>())
        {
        }

        /// <summary>
        ///     Creates a new instance of a parameter group with the specified identifier, description and a list of sub group identifiers
        /// </summary>
        /// <param name="identifier">The identifier of this parameter group.</param>
        /// <param name="description">The description of this parameter group.</param>
        /// <param name="subGroupIdentifiers">The identifiers of sub groups of this parameter group.</param>
        public ParameterGroup(string identifier, string description, IEnumerable<string> subGroupIdentifiers)
        {
            // Identifiers longer than 150 characters are rejected here, before any field is
            // assigned.
            ValidationHelper.ValidateArgumentLength(identifier, "identifier", 150);

            this.identifier = identifier;
            this.description = description;
            // The incoming sequence is copied into a new list, so later changes to the caller's
            // collection do not reach this group. A null sequence throws at this point.
            this.subGroupIdentifiers = subGroupIdentifiers.ToList();
            // A new group always starts with no resolved sub groups, even when sub group
            // identifiers are supplied. The identifiers can name groups that are only linked in
            // later.
            subGroups = new List<ParameterGroup>();
        }

        /// <summary>
        ///     Gets the description of this parameter group.
        /// </summary>
        public string Description => description;

        /// <summary>
        ///     Gets the identifier of this parameter group.
        /// </summary>
        public string Identifier => identifier;

        /// <summary>
        ///     Gets the sub parameter group identifiers.
        /// </summary>
        internal IEnumerable<string> SubGroupIdentifiers => subGroupIdentifiers;

        /// <summary>
        ///     Gets the sub parameter groups of this parameter group.
        /// </summary>
        public override ReadOnlyCollection<ParameterGroup> SubGroups => new ReadOnlyCollection<ParameterGroup>(subGroups);

        /// <summary>
        ///     Gets the sub parameter groups.
        /// </summary>
        internal IList<ParameterGroup> InternalSubGroups => subGroups;

        /// <summary>
        ///     Concatenates the current sub parameters groups with the parameter groups specified by the parameter.
        ///     This will return an anumeration of parameter group that represents the concatenation of the two lists.
        /// </summary>
        /// <param name="groups">The eunmaration of sub parameter groups to be concatenated with this instance.</param>
        /// <returns>An enumeration containing the set of parameter groups from this parameter group, as well as the parameter.</returns>
        internal override IEnumerable<ParameterGroup> ConcatSubGroups(IEnumerable<ParameterGroup> groups)
        {
            // Concat does not modify the list and its result is discarded, so subGroupIdentifiers
            // keeps its previous contents here.
            subGroupIdentifiers.Concat(groups.Select(x => x.Identifier));
            // The result is a lazy sequence over the live subGroups list. Duplicates are not
            // removed and the list is not changed.
            return subGroups.Concat(groups);
        }

        /// <summary>
        ///     Sets the sub parameter groups.
        /// </summary>
        /// <param name="value">The enumerable of sub parameter groups to be set.</param>
        internal override void SetSubGroups(IList<ParameterGroup> value)
        {
            // The supplied list is stored by reference, not copied, so the caller and this group
            // share one list afterwards.
            subGroups = value;
            // Identifiers are rebuilt from the new groups so the two lists stay in step. Any
            // identifier with no matching group is dropped. For example, groups "A" and "B" give
            // the identifiers ["A", "B"].
            subGroupIdentifiers = new List<string>(subGroups.Count);
            foreach (ParameterGroup group in subGroups)
            {
                subGroupIdentifiers.Add(group.Identifier);
            }
        }

        /// <summary>
        ///     Returns a string representation of this parameter group.
        /// </summary>
        public override string ToString()
        {
            // The count of sub groups and the count of identifiers can differ, because identifiers
            // may name groups that have not been linked.
            return $"Identifier {Identifier}, Description {Description}, SubGroups.Count {subGroups.Count}, SubGroupIds.Count {subGroupIdentifiers.Count()}";
        }

        /// <summary>
        ///     Adds a sub group to this parameter group
        /// </summary>
        /// <param name="group">The sub parameter group to add.</param>
        public void AddSubGroup(ParameterGroup group)
        {
            //If the group already exists then ignore the request
            if (subGroups.Any(x => x.Identifier == group.Identifier))
            {
                // Duplicates are detected by identifier only, so a different instance with the
                // same identifier is ignored.
                return;
            }

            subGroups.Add(group);
            // The identifier may already be present without a group, for example from the
            // constructor or from a merge. This check stops it being added twice.
            if (!subGroupIdentifiers.Contains(group.Identifier))
            {
                subGroupIdentifiers.Add(group.Identifier);
            }
        }

        /// <summary>
        ///     Merges the identifiers of sub groups.
        /// </summary>
        /// <param name="identifiers">The enumerable of identifiers to merge.</param>
        internal void MergeSubGroupIdentifiers(IEnumerable<string> identifiers)
        {
            // Union keeps the existing order, appends new identifiers and removes duplicates. For
            // example, ["A","B"] merged with ["B","C"] gives ["A","B","C"].
            subGroupIdentifiers = new List<string>(subGroupIdentifiers.Union(identifiers));
        }

        /// <summary>
        ///     Creates a copy of itself
        /// </summary>
        /// <returns>Copy of itself</returns>
        internal ParameterGroup CreateCopy()
        {
            // The copy gets an empty identifier list. SetSubGroups below rebuilds it only from
            // linked groups, so identifiers with no matching group are not carried over.
            var newCopy = new ParameterGroup(Identifier, Description);

            // Create a copy of the subgroups
            var newSubGroup = new List<ParameterGroup>(subGroups.Count);
            foreach (var subGroup in subGroups)
            {
                // The copy is deep: each sub group is copied recursively, so the new tree shares
                // no group instances with this one.
                newSubGroup.Add(subGroup.CreateCopy());
            }
            newCopy.SetSubGroups(newSubGroup);

            return newCopy;
        }
    }
}
