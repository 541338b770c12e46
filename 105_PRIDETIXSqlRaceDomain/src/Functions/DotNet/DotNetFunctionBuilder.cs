/*
 * Supplies functions whose implementations come from precompiled .NET assemblies, found by MEF
 * composition over every configured functions folder. The constructor composes those folders
 * first. Initialize then hands the function manager to each composed function. Build wraps the
 * already loaded function of a definition into builder output and fills in the definition's
 * relative path from the function's assembly location. These definitions cannot be turned into
 * DTOs, so Build refuses any that should persist, and SuppressSaving reports true.
 */
using System;
using System.Collections.Generic;
using PRIDETIX.SqlRace.Common;
using PRIDETIX.SqlRace.Common.Adapters;
using PRIDETIX.SqlRace.Domain.Interfaces;
using PRIDETIX.SqlRace.Domain.Infrastructure.InversionOfControl;

namespace PRIDETIX.SqlRace.Domain.Functions.DotNet
{
    internal sealed class DotNetFunctionBuilder : IDotNetFunctionBuilder
    {
        /// <summary>
        /// One shared empty list serves as the output list of every function this builder produces.
        /// </summary>
        private static readonly List<string> EmptyStringList = new List<string>(0);

        private readonly IFunctionManager functionManager;
        private readonly IFunctionsSettingsStore functionsSettingsStore;
        private readonly IMefCompositionFactory<IDotNetFunction> mefCompositionFactory;
        private readonly IPathAdapter pathAdapter;

        public DotNetFunctionBuilder(
            IMefCompositionFactory<IDotNetFunction> mefCompositionFactory,
            IFunctionManager functionManager,
            IFunctionsSettingsStore functionsSettingsStore,
            IPathAdapter pathAdapter)
        {
            // Composition runs in the constructor, so functions in every configured folder and its
            // subfolders are loaded before Initialize enumerates them.
            foreach (var functionFolder in functionsSettingsStore.FunctionsFolder)
            {
                mefCompositionFactory.AddPathAndComposeRecursively(functionFolder);
            }
            this.mefCompositionFactory = mefCompositionFactory;
            this.functionManager = functionManager;
            this.functionsSettingsStore = functionsSettingsStore;
            this.pathAdapter = pathAdapter;
        }

        public bool SuppressSaving => true;

        public IFunctionBuilderOutput Build(IFunctionDefinition functionDef, FunctionBuildResults functionBuildResults, bool dryRun)
        {
            if (functionDef.ImplementationDefinition.ImplementationId != DotNetFunctionConstants.UniqueId)
            {
                throw new InvalidOperationException("Implementation ID of implementation definition does not match .NET");
            }

            // Persisting is refused outright because this implementation's definition throws when
            // converted to a DTO.
            if (functionDef.ShouldPersist)
            {
                throw new InvalidOperationException(".NET functions can not be persisted.");
            }

            var dotNetFunctionImplementationDefinition = (DotNetFunctionImplementationDefinition) functionDef.ImplementationDefinition;
            // A missing function is recorded as a build error and not thrown, and the output below
            // is still created, holding a null function.
            if (dotNetFunctionImplementationDefinition.Function == null)
            {
                functionBuildResults.Errors.Add(new FunctionBuildError(".NET function is null"));
            }

            // This must run after the checks above, since it reads the function's assembly
            // location and only acts when a function exists.
            UpdateRelativePath(functionDef, dotNetFunctionImplementationDefinition);

            return new FunctionBuilderOutput(
                dotNetFunctionImplementationDefinition.Function,
                functionDef.InputParameterIdentifiers,
                EmptyStringList,
                functionDef.ProcessorInstanceDefinitions.Count);
        }

        public IFunctionImplementationDefinition CreateFunctionImplementationDefinition()
        {
            return new DotNetFunctionImplementationDefinition();
        }

        /// <summary>
        /// Initializes each composed function in turn. A failure in one is logged and the others
        /// still run, so the method always returns true.
        /// </summary>
        public bool Initialize()
        {
            foreach (IDotNetFunction composedFunction in this.mefCompositionFactory.LoadedTypes)
            {
                this.InitializeFunction(composedFunction);
            }

            return true;
        }

        /// <summary>
        /// Catches every exception from a function's Initialize so that one faulty DLL cannot stop
        /// the remaining functions from loading.
        /// </summary>
        private void InitializeFunction(IDotNetFunction composedFunction)
        {
            try
            {
                composedFunction.Initialize(this.functionManager);
            }
            catch (Exception ex)
            {
                // If reading the name also fails, both exceptions are combined into one aggregate,
                // and the log message leaves the name out.
                Exception exceptionToLog = ex;
                string functionName = string.Empty;
                bool success = true;

                try
                {
                    functionName = composedFunction.Name;
                }
                catch (Exception ex2)
                {
                    exceptionToLog = new AggregateException(ex, ex2);
                    success = false;
                }

                //If we can't get the name, it's not safe to call function.ToString because it involves communicating via the proxy again, which has already failed!
                string message = success ? $"An exception occurred attempting to load function '{functionName}' from a .NET function DLL" : "An exception occurred attempting to load a function from a .NET function DLL";

                Log.Error(exceptionToLog, message);
            }
        }

        /// <summary>
        /// Fills RelativePath only when it is empty and a function exists. The base folder is the
        /// definition's own folder, or the first configured functions folder when that is blank.
        /// The path leads from that base to the directory holding the function's assembly, as
        /// computed by the path adapter.
        /// </summary>
        private void UpdateRelativePath(IFunctionDefinition functionDef, DotNetFunctionImplementationDefinition implementationDefinition)
        {
            if (string.IsNullOrEmpty(functionDef.RelativePath) && implementationDefinition.Function != null)
            {
                try
                {
                    string assemblyFilePath = implementationDefinition.Function.GetType().Assembly.Location;

                    functionDef.RelativePath = pathAdapter.GetRelativePath(string.IsNullOrEmpty(functionDef.FunctionFolder) 
                        ? functionsSettingsStore.FunctionsFolder[0] 
                        : functionDef.FunctionFolder, pathAdapter.GetDirectoryName(assemblyFilePath));
                }
                catch (NotSupportedException) 
                {
                    // if we get not supported exception as it was dynamically loaded from a memory location, do not create relativePath
                }
            }
        }


    }
}
