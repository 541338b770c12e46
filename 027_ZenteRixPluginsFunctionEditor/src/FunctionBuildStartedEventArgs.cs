/*
 * Event data naming the function definition whose build is starting; the value is set only by the
 * constructor.
 */
using System;
using ZenteRix.Plugins.FunctionEditor.Interfaces;

namespace ZenteRix.Plugins.FunctionEditor
{
    internal class FunctionBuildStartedEventArgs : EventArgs
    {
        public FunctionBuildStartedEventArgs(IFunctionDefinitionController functionDef)
        {
            FunctionDefinition = functionDef;
        }

        public IFunctionDefinitionController FunctionDefinition { get; private set; }
    }
}
