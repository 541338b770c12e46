/*
 * Carries, as read-only event data, the function definition whose build has ended together with
 * its build results; both are set once through the constructor, with no null checks.
 */
using System;
using ZenteRix.Api.Data.Functions;
using ZenteRix.Plugins.FunctionEditor.Interfaces;

namespace ZenteRix.Plugins.FunctionEditor
{
    internal class FunctionBuildFinishedEventArgs : EventArgs
    {
        private readonly IFunctionBuildResults buildResults;
        private readonly IFunctionDefinitionController functionDef;

        public FunctionBuildFinishedEventArgs(IFunctionDefinitionController functionDef, IFunctionBuildResults buildResults)
        {
            this.functionDef = functionDef;
            this.buildResults = buildResults;
        }

        public IFunctionBuildResults BuildResults => buildResults;

        public IFunctionDefinitionController FunctionDefinition => functionDef;
    }
}
