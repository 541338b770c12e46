/*
 * Represents a named parameter group that also carries an optional application Id and an RDA
 * support flag, with its sub-groups held by the ParameterGroup base. All constructors chain down
 * to the four-argument one, which checks the name against a length of 150 and sets SupportsRda to
 * false. CreateCopy builds a new group and fills it with copies of each sub-group.
 */
using System.Collections.Generic;
using System.Linq;
using SELNEVO.Core;
using PRIDETIX.SqlRace.Common;
using PRIDETIX.SqlRace.Domain.Infrastructure.DataAccess;
using PRIDETIX.SqlRace.Domain.Repositories;

namespace PRIDETIX.SqlRace.Domain;

public class ApplicationGroup : ParameterGroup
{
    /// <summary>
    /// Uses the name as the description too. The two-argument string overload instead starts with
    /// an empty sub-group id list and no application Id.
    /// </summary>
    public ApplicationGroup(string name, List<string> parameterGroupIds)
        : this(name: name, description: name, parameterGroupIds: parameterGroupIds)
    {
    }

    public ApplicationGroup(string name, string description) : this(name, description, new List<string>())
    {
    }

    public ApplicationGroup(string name, string description, List<string> parameterGroupIds)
        : this(name, description, null, parameterGroupIds)
    {
    }

    public ApplicationGroup(string name, string description, uint? applicationId, List<string> parameterGroupIds)
        : base(name, description, parameterGroupIds)
    {
        ValidationHelper.ValidateArgumentLength(name, nameof(name), 150);

        ApplicationId = applicationId;
        SupportsRda = false;
    }

    internal ApplicationGroup(string name)
        : this(name, name, null, new List<string>()) { }

    public bool SupportsRda { get; set; }
    public uint? ApplicationId { get; internal set; }

    public uint ParentOwnerID { get; set; }

    public string Name => Identifier;

    internal IList<ParameterGroup> InternalParameterGroups
    {
        get => InternalSubGroups;
        set => SetParameterGroups(value);
    }

    private void SetParameterGroups(IList<ParameterGroup> groups)
    {
        SetSubGroups(groups);
    }

    public override string ToString()
    {
        return $"Name {Name}, Id {ApplicationId}, Description {Description}, SubGroups.Count {SubGroups.Count}";
    }

    internal ApplicationGroup CreateCopy()
    {
        // The copy starts with an empty id list and the same Id and RDA flag. Each sub-group is
        // then copied through its own CreateCopy and installed with SetSubGroups, so the copy does
        // not reuse this group's list.
        var returnValue = new ApplicationGroup(Name, Description, ApplicationId, new List<string>()) { SupportsRda = SupportsRda };

        var sourceSubGroups = SubGroups;
        var newSubGroups = new List<ParameterGroup>(sourceSubGroups.Count);
        foreach (var subgroup in sourceSubGroups)
        {
            newSubGroups.Add(subgroup.CreateCopy());
        }
        returnValue.SetSubGroups(newSubGroups);
        return returnValue;
    }
}
