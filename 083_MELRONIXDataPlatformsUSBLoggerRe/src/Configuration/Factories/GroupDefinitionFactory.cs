/*
 * Converts a GroupCalcInfo tree recursively: Create calls itself for each entry in Groups, so the
 * output keeps the input's depth and order, and a group with no children gets an empty child list.
 */
using MELRONIX.DataPlatforms.Contracts.Specification.Entities;
using MELRONIX.DataPlatforms.DataRecorder.Core.Contracts.Configuration;
using MELRONIX.DataPlatforms.USB.Logger.Recorder.Configuration.Abstraction.Factories;
using System.Linq;

namespace MELRONIX.DataPlatforms.USB.Logger.Recorder.Configuration.Factories
{
    internal class GroupDefinitionFactory : IGroupDefinitionFactory
    {
        public GroupDefinition Create(GroupCalcInfo groupCalcInfo)
        {
            var children = groupCalcInfo.Groups.Select(Create).ToList();

            return new GroupDefinition(
                groupCalcInfo.Identifier, groupCalcInfo.Name, groupCalcInfo.AppName, groupCalcInfo.Description, children);
        }
    }
}
