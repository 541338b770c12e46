/*
 * Connects function objects to session data and to the function group tree. Input identifiers are
 * resolved to data access objects in order. A function's relative path is turned into nested
 * groups under its application group. The mode and storage flag decide whether an in-memory
 * channel is required.
 */
using System.Collections.Generic;
using System.Text;
using PRIDETIX.SqlRace.Common.Adapters;
using PRIDETIX.SqlRace.Domain.Data;
using PRIDETIX.SqlRace.Domain.Functions.Processors;
using PRIDETIX.SqlRace.Functions.Interfaces.Enums;

namespace PRIDETIX.SqlRace.Domain.Functions.Extensions
{
    internal static class FunctionObjectExtensions
    {
        /// <summary>
        /// Stops at the first identifier the session cannot provide and returns false. The map then
        /// holds only the inputs found before it, in the definition's order.
        /// </summary>
        public static bool TryCreateParameterDataAccessObjectsForFunctionInputs(this IFunctionObject function,
            Session session,
            out List<KeyValuePair<string, ParameterDataAccessBase>> inputMap) 
        {
            inputMap = new List<KeyValuePair<string, ParameterDataAccessBase>>(function.InputParameterIdentifiers.Count);

            foreach (var parameterIdentifier in function.InputParameterIdentifiers)
            {
                if (!session.TryCreateParameterDataAccess(parameterIdentifier, out var parameterAccess))
                {
                    return false;
                }

                inputMap.Add(new KeyValuePair<string, ParameterDataAccessBase>(parameterIdentifier, parameterAccess));
            }

            return true;
        }

        /// <summary>
        /// Builds a group identifier from the application group plus the parts of the relative
        /// path, adding one nested subgroup per prefix. For example, with application group App and
        /// a path split into A and B, it adds App_A under App and App_A_B under App_A, then returns
        /// App_A_B.
        /// </summary>
        public static string MergeApplicationGroupAndSubgroupsIntoAppGroup(this IFunctionObject functionObject, IPathAdapter pathAdapter, FunctionGroup applicationGroup)
        {
            StringBuilder appGroupMergedString = new StringBuilder();
            appGroupMergedString.Append(applicationGroup.Identifier);

            string[] relativePathParts = (!string.IsNullOrEmpty(functionObject.RelativePath))
                    ? pathAdapter.SplitRelativePath(functionObject.RelativePath)
                    : new string[0];

            FunctionGroup lastGroup = applicationGroup;
            foreach (var part in relativePathParts)
            {
                appGroupMergedString.Append('_');
                appGroupMergedString.Append(part);

                var newGroup = new FunctionGroup(appGroupMergedString.ToString(), part);
                lastGroup.AddUniqueSubGroup(newGroup);
                lastGroup = newGroup;
            }

            // With no path parts, or with more than one output parameter, the function's name
            // becomes one more level. A two-output function F under A and B gives App_A_B_F.
            if (relativePathParts.Length == 0 || functionObject.OutputParameters.Count > 1)
            {
                appGroupMergedString.Append('_');
                appGroupMergedString.Append(functionObject.Name);
                var newGroup = new FunctionGroup(appGroupMergedString.ToString(), functionObject.Name);
                lastGroup.AddUniqueSubGroup(newGroup);
            }

            return appGroupMergedString.ToString();
        }

        /// <summary>
        /// True only for functions not stored in the session whose mode is live or historical.
        /// </summary>
        public static bool RequiresInMemoryChannel(this IFunctionObject functionObject)
        {
            return functionObject.StoreInSession == false &&
                   (functionObject.Mode == FunctionMode.Live || functionObject.Mode == FunctionMode.Historical);
        }
    }
}
