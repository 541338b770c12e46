using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Globalization;
using System.Linq;
using MELRONIX.DataPlatforms.Functions.Services.Virtuals;
using PRIDETIX.SqlRace.Domain.Functions;
using PRIDETIX.SqlRace.Domain.Properties;
using PRIDETIX.SqlRace.Domain.VirtualParameters;
using ZenteRix.Api;
using ZenteRix.Api.Data.Functions;
using ConstantDefinition = PRIDETIX.SqlRace.Domain.Functions.ConstantDefinition;
using ConstantType = ZenteRix.Api.Data.Functions.ConstantType;
using ConstantValueType = ZenteRix.Api.Data.Functions.ConstantValueType;
using FunctionBuildError = ZenteRix.Api.Data.Functions.FunctionBuildError;
using FunctionBuildResults = ZenteRix.Api.Data.Functions.FunctionBuildResults;
using FunctionOutputParameterDefinition = ZenteRix.Api.Data.Functions.FunctionOutputParameterDefinition;
using IConstantDefinition = ZenteRix.Api.Data.Functions.IConstantDefinition;
using IFunctionBuildError = ZenteRix.Api.Data.Functions.IFunctionBuildError;
using IFunctionDefinition = ZenteRix.Api.Data.Functions.IFunctionDefinition;
using SqlRaceConstantType = PRIDETIX.SqlRace.Domain.Functions.ConstantType;
using SqlRaceConstantValueType = PRIDETIX.SqlRace.Domain.Functions.ConstantValueType;

namespace ZenteRix.Client.Platform.Data.Functions
{
    /// <summary>
    /// <see cref="IFunctionService"/> over SQL Race's function framework: FDL functions are turned into C# and
    /// compiled the way SQL Race builds a session's FDL parameters; built and saved functions are kept by identifier
    /// (saved ones also in the functions folder); the constants are kept in the constants folder and held at run time
    /// by SQL Race's constants store; the processors functions call are those of its register of built-in processors.
    /// </summary>
    public sealed class FunctionService : IFunctionService
    {
        private const string ReturnKeyword = "return ";
        private const string StatementEnd = ";";

        private readonly IFunctionConstants functionConstants;
        private readonly IConstantsRepository constantsRepository;
        private readonly FunctionDefinitionStore functionDefinitionStore;
        private readonly IConstantsStore constantsStore = new ConstantsStore();
        private readonly IProcessorReferenceProvider processorReferenceProvider;
        private readonly VirtualParameterContextService contextService = new VirtualParameterContextService();
        private readonly CSharpVirtualParameterCompilerService compilerService = new CSharpVirtualParameterCompilerService();
        private readonly Dictionary<Guid, IFunctionDefinition> builtFunctions = new Dictionary<Guid, IFunctionDefinition>();
        private readonly Dictionary<Guid, IFunctionDefinition> savedFunctions = new Dictionary<Guid, IFunctionDefinition>();
        private readonly Dictionary<Guid, string> savedNames = new Dictionary<Guid, string>();

        public FunctionService(IAtlasEnvironmentInfoProvider environmentInfoProvider, IFunctionConstants functionConstants)
        {
            this.functionConstants = functionConstants;

            var processorRegister = new ProcessorRegister();
            new BuiltInProcessorsInitializer(processorRegister).Initialize();
            processorReferenceProvider = new FdlProcessorReferenceProvider(processorRegister);

            constantsRepository = new ConstantsRepository(environmentInfoProvider.ConstantsFolderPath);
            constantsRepository.Initialize();
            constantsStore.AddOrReplace(constantsRepository.ConstantDefinitions.Values);
            constantsStore.ConstantAdded += (s, e) => ConstantAdded?.Invoke(this, new ConstantEventArgs(new FunctionConstantDefinition(e.ConstantDefinition)));
            constantsStore.ConstantReplaced += (s, e) => ConstantReplaced?.Invoke(this, new ConstantEventArgs(new FunctionConstantDefinition(e.NewConstantDefinition)));

            functionDefinitionStore = new FunctionDefinitionStore(environmentInfoProvider.FunctionsFolderPath);
            foreach (var functionDefinition in functionDefinitionStore.Load())
            {
                savedFunctions[functionDefinition.InstanceIdentifier] = functionDefinition;
                savedNames[functionDefinition.InstanceIdentifier] = functionDefinition.Name;
            }
        }

        public event EventHandler<ConstantEventArgs> ConstantAdded;

        public event EventHandler<ConstantEventArgs> ConstantRemoved;

        public event EventHandler<ConstantEventArgs> ConstantReplaced;

        public event EventHandler<FunctionEventArgs> FunctionAdded;

        public event EventHandler<FunctionEventArgs> FunctionModified;

        public event EventHandler<FunctionEventArgs> FunctionRemoved;

        public event EventHandler<FunctionEventArgs> FunctionRenamed;

        public event EventHandler<FunctionSavedEventArgs> FunctionSaved;

        public IEnumerable<IConstantDefinition> ConstantDefinitions =>
            constantsRepository.ConstantDefinitions.Values.Select(d => new FunctionConstantDefinition(d)).ToList();

        public IEnumerable<IFunctionDefinition> FunctionDefinitions => savedFunctions.Values.ToList();

        /// <summary>
        /// Keeps the constant and hands it to running functions; a constant of the same name is replaced.
        /// </summary>
        public void AddConstantDefinition(IConstantDefinition constantDefinition)
        {
            var definition = new ConstantDefinition(constantDefinition.Name,
                constantDefinition.Type == ConstantType.Constant ? SqlRaceConstantType.Global : SqlRaceConstantType.Session, constantDefinition.Value,
                constantDefinition.ValueType == ConstantValueType.Value ? SqlRaceConstantValueType.Number : SqlRaceConstantValueType.String);
            constantsRepository.Add(definition);
            constantsStore.AddOrReplace(definition);
        }

        public void RemoveConstantDefinition(string name)
        {
            if (!constantsRepository.ConstantDefinitions.TryGet(name, out var constantDefinition))
            {
                return;
            }

            constantsRepository.Remove(name);
            constantsStore.Remove(name);
            ConstantRemoved?.Invoke(this, new ConstantEventArgs(new FunctionConstantDefinition(constantDefinition)));
        }

        public IFunctionDefinition CreateFunctionDefinition(Guid implementationTypeId)
        {
            if (implementationTypeId != functionConstants.FdlUniqueId)
            {
                throw new ArgumentException($"No function builder for implementation type {implementationTypeId}", nameof(implementationTypeId));
            }

            return new FunctionDefinition(new FdlFunctionImplementationDefinition(implementationTypeId));
        }

        public IFunctionDefinition GetFunctionDefinition(Guid instanceIdentifier)
        {
            return savedFunctions.TryGetValue(instanceIdentifier, out var functionDefinition) ? functionDefinition : null;
        }

        public void Save(IFunctionDefinition functionDefinition)
        {
            var id = functionDefinition.InstanceIdentifier;
            var isNew = !savedNames.TryGetValue(id, out var savedName);
            functionDefinitionStore.Save(functionDefinition);
            savedFunctions[id] = functionDefinition;
            savedNames[id] = functionDefinition.Name;

            if (isNew)
            {
                FunctionAdded?.Invoke(this, new FunctionEventArgs(id));
            }
            else
            {
                FunctionModified?.Invoke(this, new FunctionEventArgs(id));
                if (savedName != functionDefinition.Name)
                {
                    FunctionRenamed?.Invoke(this, new FunctionEventArgs(id));
                }
            }

            FunctionSaved?.Invoke(this, new FunctionSavedEventArgs(functionDefinition));
        }

        public string FormatBuildResults(IFunctionBuildResults buildResults)
        {
            return string.Join(Environment.NewLine, buildResults.Errors.Select(e => e.ErrorText));
        }

        public IFunctionValidationResult Validate(IFunctionDefinition functionDefinition)
        {
            var errors = new List<IFunctionBuildError>();
            if (string.IsNullOrWhiteSpace(functionDefinition.Name))
            {
                errors.Add(new FunctionBuildError(FunctionBuildResources.NoNameSpecifiedError));
            }

            return new FunctionValidationResult(errors, Build(functionDefinition));
        }

        public IFunctionBuildResults BuildFunction(IFunctionDefinition functionDefinition)
        {
            var buildResults = Build(functionDefinition);
            if (buildResults.Errors.Count == 0)
            {
                builtFunctions[functionDefinition.InstanceIdentifier] = functionDefinition;
            }

            return buildResults;
        }

        public void RemoveFunction(IFunctionDefinition functionDefinition)
        {
            var id = functionDefinition.InstanceIdentifier;
            builtFunctions.Remove(id);
            savedNames.Remove(id);
            if (savedFunctions.Remove(id))
            {
                functionDefinitionStore.Delete(id);
                FunctionRemoved?.Invoke(this, new FunctionEventArgs(id));
            }
        }

        public IEnumerable<IProcessorReference> GetProcessorReferences()
        {
            return processorReferenceProvider.GetProcessorReferences().Select(r => new FunctionProcessorReference(r)).ToList();
        }

        public void UpdateFunctionDefinitionFormatString(string functionName, string formatString)
        {
            UpdateOutputParameterDefinition(functionName, o => o.Format = formatString);
        }

        public void UpdateFunctionDefinitionDisplayMaximum(string functionName, double displayMaximum)
        {
            UpdateOutputParameterDefinition(functionName, o => o.MaximumValue = displayMaximum.ToString(CultureInfo.InvariantCulture));
        }

        public void UpdateFunctionDefinitionDisplayMinimum(string functionName, double displayMinimum)
        {
            UpdateOutputParameterDefinition(functionName, o => o.MinimumValue = displayMinimum.ToString(CultureInfo.InvariantCulture));
        }

        public void UpdateFunctionDefinitionWarningMaximum(string functionName, double warningMaximum)
        {
            UpdateOutputParameterDefinition(functionName, o => o.WarningMaximumValue = warningMaximum);
        }

        public void UpdateFunctionDefinitionWarningMinimum(string functionName, double warningMinimum)
        {
            UpdateOutputParameterDefinition(functionName, o => o.WarningMinimumValue = warningMinimum);
        }

        /// <summary>
        /// The FDL code in C# through SQL Race's FDL# grammar, compiled; each failure is a build error. A function reads
        /// its inputs as "$name" in its code.
        /// </summary>
        private IFunctionBuildResults Build(IFunctionDefinition functionDefinition)
        {
            var buildResults = new FunctionBuildResults();
            var code = (functionDefinition.ImplementationDefinition as IFdlFunctionImplementationDefinition)?.FunctionCode;
            try
            {
                var context = contextService.Create(FunctionLanguage.FdlSharp, ReturnedExpression(code), ImmutableList<string>.Empty);
                compilerService.Compile(context.FunctionText);
            }
            catch (VirtualParameterException ex)
            {
                buildResults.Errors.Add(new FunctionBuildError(ex.Message));
            }

            return buildResults;
        }

        /// <summary>
        /// A function whose code is one return statement ("return expression;") is worked out as that expression, the
        /// form SQL Race's FDL# grammar reads.
        /// </summary>
        private static string ReturnedExpression(string code)
        {
            var statement = code?.Trim() ?? string.Empty;
            if (statement.StartsWith(ReturnKeyword, StringComparison.Ordinal) && statement.EndsWith(StatementEnd, StringComparison.Ordinal))
            {
                return statement.Substring(ReturnKeyword.Length, statement.Length - ReturnKeyword.Length - StatementEnd.Length).Trim();
            }

            return statement;
        }

        /// <summary>
        /// The output parameter of that name in the saved and built functions gets the new value.
        /// </summary>
        private void UpdateOutputParameterDefinition(string functionName, Action<FunctionOutputParameterDefinition> update)
        {
            foreach (var outputParameterDefinition in savedFunctions.Values.Union(builtFunctions.Values)
                         .SelectMany(f => f.OutputParameterDefinitions.OfType<FunctionOutputParameterDefinition>())
                         .Where(o => o.Name == functionName))
            {
                update(outputParameterDefinition);
            }
        }
    }
}
