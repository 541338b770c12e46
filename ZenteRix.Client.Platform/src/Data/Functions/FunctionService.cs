using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using MELRONIX.DataPlatforms.Functions.Services.Virtuals;
using PRIDETIX.SqlRace.Domain;
using PRIDETIX.SqlRace.Domain.Functions;
using PRIDETIX.SqlRace.Domain.Properties;
using PRIDETIX.SqlRace.Domain.VirtualParameters;
using ZenteRix.Api;
using ZenteRix.Api.Core.Signals;
using ZenteRix.Api.Data.Functions;
using ZenteRix.Api.Data.Sessions;
using ZenteRix.Api.Signals;
using ZenteRix.Client.Platform.Sessions;
using ConstantDefinition = PRIDETIX.SqlRace.Domain.Functions.ConstantDefinition;
using ConstantType = ZenteRix.Api.Data.Functions.ConstantType;
using ConstantValueType = ZenteRix.Api.Data.Functions.ConstantValueType;
using FunctionBuildError = ZenteRix.Api.Data.Functions.FunctionBuildError;
using FunctionBuildResults = ZenteRix.Api.Data.Functions.FunctionBuildResults;
using FunctionOutputParameterDefinition = ZenteRix.Api.Data.Functions.FunctionOutputParameterDefinition;
using IConstantDefinition = ZenteRix.Api.Data.Functions.IConstantDefinition;
using IFunctionBuildError = ZenteRix.Api.Data.Functions.IFunctionBuildError;
using IFunctionDefinition = ZenteRix.Api.Data.Functions.IFunctionDefinition;
using LanguageType = PRIDETIX.SqlRace.Enumerators.LanguageType;
using SqlRaceConstantType = PRIDETIX.SqlRace.Domain.Functions.ConstantType;
using SqlRaceConstantValueType = PRIDETIX.SqlRace.Domain.Functions.ConstantValueType;

namespace ZenteRix.Client.Platform.Data.Functions
{
    /// <summary>
    /// <see cref="IFunctionService"/> over SQL Race's function framework: FDL functions are turned into C# and
    /// compiled the way SQL Race builds a session's FDL parameters; built and saved functions are kept by identifier
    /// (saved ones also in the functions folder); the constants are kept in the constants folder and held at run time
    /// by SQL Race's constants store; the processors functions call are those of its register of built-in processors.
    /// A built function's output parameters join every loaded session that holds its inputs (and each session loaded
    /// later) as SQL Race virtual parameters held in memory, whose values SQL Race works out through the function.
    /// The saved functions are built when the service starts, and every function again on the BuildAllFunctions signal.
    /// </summary>
    public sealed class FunctionService : IFunctionService
    {
        /// <summary>
        /// Includes the trailing space, so "return(x);" is not recognised as a return statement and
        /// is kept as written.
        /// </summary>
        private const string ReturnKeyword = "return ";
        private const string StatementEnd = ";";

        private readonly IFunctionConstants functionConstants;
        private readonly IConstantsRepository constantsRepository;
        private readonly FunctionDefinitionStore functionDefinitionStore;
        /// <summary>
        /// Holds the constants that functions see at run time. constantsRepository holds the saved
        /// ones.
        /// </summary>
        private readonly IConstantsStore constantsStore = new ConstantsStore();
        private readonly IProcessorReferenceProvider processorReferenceProvider;
        /// <summary>
        /// Used by Build only to find out whether the code compiles.
        /// </summary>
        private readonly VirtualParameterContextService contextService = new VirtualParameterContextService();
        private readonly CSharpVirtualParameterCompilerService compilerService = new CSharpVirtualParameterCompilerService();
        /// <summary>
        /// builtFunctions and outputParameters are changed only under the lock on outputParameters.
        /// </summary>
        private readonly Dictionary<Guid, IFunctionDefinition> builtFunctions = new Dictionary<Guid, IFunctionDefinition>();
        private readonly Dictionary<Guid, IFunctionDefinition> savedFunctions = new Dictionary<Guid, IFunctionDefinition>();
        /// <summary>
        /// Holds the name at the last save, apart from the definition. The caller may rename the
        /// same object kept in savedFunctions, and Save compares against this name to raise
        /// FunctionRenamed.
        /// </summary>
        private readonly Dictionary<Guid, string> savedNames = new Dictionary<Guid, string>();
        /// <summary>
        /// For each function, which session got which output identifier, so removal touches only
        /// those.
        /// </summary>
        private readonly Dictionary<Guid, List<(Session session, string identifier)>> outputParameters = new Dictionary<Guid, List<(Session session, string identifier)>>();
        private readonly ISessionService sessionService;

        /// <param name="sessionService">The loaded sessions that built functions join; with none, functions are built only.</param>
        /// <param name="signalBus">The bus whose BuildAllFunctions signal builds every function.</param>
        public FunctionService(IAtlasEnvironmentInfoProvider environmentInfoProvider, IFunctionConstants functionConstants, ISessionService sessionService = null,
            ISignalBus signalBus = null)
        {
            this.functionConstants = functionConstants;
            this.sessionService = sessionService;
            // Without a session service, functions are built but join no session.
            if (sessionService != null)
            {
                // A loaded composite session, or one whose sessions changed, gets the outputs of
                // every built function. Outputs already present are skipped.
                sessionService.CompositeSessionLoaded += (s, e) => AddOutputParameters(e.CompositeSessionController);
                sessionService.CompositeSessionParametersChanged += (s, e) => AddOutputParameters(e.CompositeSessionController);
            }

            var processorRegister = new ProcessorRegister();
            // The register is filled before the provider wraps it.
            new BuiltInProcessorsInitializer(processorRegister).Initialize();
            processorReferenceProvider = new FdlProcessorReferenceProvider(processorRegister);

            constantsRepository = new ConstantsRepository(environmentInfoProvider.ConstantsFolderPath);
            // Reads the constants folder before the store is filled from it.
            constantsRepository.Initialize();
            // Filled before subscribing, so the constants loaded at start raise no ConstantAdded.
            constantsStore.AddOrReplace(constantsRepository.ConstantDefinitions.Values);
            constantsStore.ConstantAdded += (s, e) => ConstantAdded?.Invoke(this, new ConstantEventArgs(new FunctionConstantDefinition(e.ConstantDefinition)));
            constantsStore.ConstantReplaced += (s, e) => ConstantReplaced?.Invoke(this, new ConstantEventArgs(new FunctionConstantDefinition(e.NewConstantDefinition)));

            functionDefinitionStore = new FunctionDefinitionStore(environmentInfoProvider.FunctionsFolderPath);
            // Saved names are recorded, so the first Save of a loaded function counts as a change,
            // not an addition.
            foreach (var functionDefinition in functionDefinitionStore.Load())
            {
                savedFunctions[functionDefinition.InstanceIdentifier] = functionDefinition;
                savedNames[functionDefinition.InstanceIdentifier] = functionDefinition.Name;
            }

            // Runs after sessionService is set and the saved functions are loaded, so their
            // outputs join the sessions already loaded.
            BuildAllFunctions();
            signalBus?.Subscribe<BuildAllFunctions>(s => BuildAllFunctions());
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

        /// <summary>
        /// A copy, so callers can enumerate while functions are saved or removed.
        /// </summary>
        public IEnumerable<IFunctionDefinition> FunctionDefinitions => savedFunctions.Values.ToList();

        /// <summary>
        /// Keeps the constant and hands it to running functions; a constant of the same name is replaced.
        /// </summary>
        public void AddConstantDefinition(IConstantDefinition constantDefinition)
        {
            // Constant maps to Global and any other type to Session. Value maps to Number and any
            // other value type to String.
            var definition = new ConstantDefinition(constantDefinition.Name,
                constantDefinition.Type == ConstantType.Constant ? SqlRaceConstantType.Global : SqlRaceConstantType.Session, constantDefinition.Value,
                constantDefinition.ValueType == ConstantValueType.Value ? SqlRaceConstantValueType.Number : SqlRaceConstantValueType.String);
            // The repository keeps the constant in the constants folder. The store makes it
            // visible to functions and raises ConstantAdded or ConstantReplaced.
            constantsRepository.Add(definition);
            constantsStore.AddOrReplace(definition);
        }

        public void RemoveConstantDefinition(string name)
        {
            // An unknown name changes nothing and raises no event.
            if (!constantsRepository.ConstantDefinitions.TryGet(name, out var constantDefinition))
            {
                return;
            }

            constantsRepository.Remove(name);
            constantsStore.Remove(name);
            // Raised here because no removal event of the store is subscribed.
            ConstantRemoved?.Invoke(this, new ConstantEventArgs(new FunctionConstantDefinition(constantDefinition)));
        }

        public IFunctionDefinition CreateFunctionDefinition(Guid implementationTypeId)
        {
            // Any identifier other than the .NET and FDL ones throws.
            if (implementationTypeId == functionConstants.DotNetUniqueId)
            {
                return new FunctionDefinition(new DotNetFunctionImplementationDefinition(implementationTypeId));
            }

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
            // Read before savedNames is overwritten. Presence there decides between added and
            // modified.
            var isNew = !savedNames.TryGetValue(id, out var savedName);
            // Written to the file first, so an exception leaves memory and events unchanged.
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
                // Renamed is raised after Modified, and only when the name differs from the last
                // save.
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
            // The name is checked only here. BuildFunction builds a function without a name.
            if (string.IsNullOrWhiteSpace(functionDefinition.Name))
            {
                errors.Add(new FunctionBuildError(FunctionBuildResources.NoNameSpecifiedError));
            }

            // Validating never registers the function or changes sessions.
            return new FunctionValidationResult(errors, Build(functionDefinition));
        }

        public IFunctionBuildResults BuildFunction(IFunctionDefinition functionDefinition)
        {
            var buildResults = Build(functionDefinition);
            // A failed build leaves the earlier built definition and its outputs as they were.
            if (buildResults.Errors.Count == 0)
            {
                lock (outputParameters)
                {
                    builtFunctions[functionDefinition.InstanceIdentifier] = functionDefinition;
                }

                // Old outputs are removed before adding again, because adding skips identifiers a
                // session already holds.
                RemoveOutputParameters(functionDefinition.InstanceIdentifier);
                // Takes a copy of the composite sessions. A null session service gives none.
                foreach (var compositeSession in sessionService?.CompositeSessionContainerControllers.SelectMany(c => c.CompositeSessions).ToList()
                             ?? new List<ICompositeSessionController>())
                {
                    AddOutputParameters(compositeSession, functionDefinition);
                }
            }

            return buildResults;
        }

        public void RemoveFunction(IFunctionDefinition functionDefinition)
        {
            var id = functionDefinition.InstanceIdentifier;
            lock (outputParameters)
            {
                // Removed from builtFunctions first, so an add running meanwhile sees it gone
                // under the lock.
                builtFunctions.Remove(id);
            }

            RemoveOutputParameters(id);
            savedNames.Remove(id);
            // FunctionRemoved is raised and the file deleted only for saved functions.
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
            // Matches output parameters by their Name, across all functions.
            UpdateOutputParameterDefinition(functionName, o => o.Format = formatString);
        }

        public void UpdateFunctionDefinitionDisplayMaximum(string functionName, double displayMaximum)
        {
            // Stored as invariant text, which Number parses back.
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
            if (functionDefinition.ImplementationDefinition is IDotNetFunctionImplementationDefinition dotNetDefinition)
            {
                // As SQL Race's .NET function builder: the object is the function, nothing to compile; its output
                // parameters join the sessions with no code of their own.
                if (dotNetDefinition.Function == null)
                {
                    buildResults.Errors.Add(new FunctionBuildError(".NET function is null"));
                }

                return buildResults;
            }

            var code = (functionDefinition.ImplementationDefinition as IFdlFunctionImplementationDefinition)?.FunctionCode;
            try
            {
                // The compiled result is discarded; only errors matter. Only
                // VirtualParameterException becomes a build error; any other exception propagates.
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
            // Null code is treated as empty.
            var statement = code?.Trim() ?? string.Empty;
            // For example, "  return $a + 1; " gives "$a + 1". Code with more than the one
            // statement, such as "x; return y;", is kept whole.
            if (statement.StartsWith(ReturnKeyword, StringComparison.Ordinal) && statement.EndsWith(StatementEnd, StringComparison.Ordinal))
            {
                return statement.Substring(ReturnKeyword.Length, statement.Length - ReturnKeyword.Length - StatementEnd.Length).Trim();
            }

            return statement;
        }

        /// <summary>
        /// Builds every function: the saved ones and those built but not saved.
        /// </summary>
        private void BuildAllFunctions()
        {
            List<IFunctionDefinition> functions;
            lock (outputParameters)
            {
                // A saved definition takes precedence over a built one with the same identifier.
                functions = savedFunctions.Values.Concat(builtFunctions.Values.Where(f => !savedFunctions.ContainsKey(f.InstanceIdentifier))).ToList();
            }

            foreach (var functionDefinition in functions)
            {
                // Each rebuild removes the function's outputs and adds them again.
                BuildFunction(functionDefinition);
            }
        }

        private void AddOutputParameters(ICompositeSessionController compositeSession)
        {
            List<IFunctionDefinition> functions;
            lock (outputParameters)
            {
                // A copy is taken under the lock and the outputs are added outside it.
                functions = builtFunctions.Values.ToList();
            }

            foreach (var functionDefinition in functions)
            {
                AddOutputParameters(compositeSession, functionDefinition);
            }
        }

        /// <summary>
        /// Each session of the composite session that holds the function's inputs gets the output parameters it lacks:
        /// a virtual parameter of the function's code in a configuration merged into the session only (never stored),
        /// with the output's conversion when the session has it, else a 1:1 conversion in the output's units and format.
        /// </summary>
        private void AddOutputParameters(ICompositeSessionController compositeSession, IFunctionDefinition functionDefinition)
        {
            var code = SessionCode(functionDefinition);
            // A session qualifies only if it holds every input. With no inputs, every session
            // qualifies.
            foreach (var session in compositeSession.SessionControllers.OfType<SessionController>().Select(s => s.Session)
                         .Where(s => functionDefinition.InputParameterIdentifiers.All(s.ContainsParameter)))
            {
                foreach (var output in functionDefinition.OutputParameterDefinitions)
                {
                    lock (outputParameters)
                    {
                        // Checked under the lock for each output: the function may have been
                        // removed meanwhile. An identifier the session already holds is left
                        // alone.
                        if (!builtFunctions.ContainsKey(functionDefinition.InstanceIdentifier) || session.ContainsParameter(output.Identifier))
                        {
                            continue;
                        }

                        var definition = output as FunctionOutputParameterDefinition;
                        // A null or unreadable limit counts as 0.
                        var maximum = Number(output.MaximumValue);
                        var minimum = Number(output.MinimumValue);
                        // The session's own conversion of that name is preferred. Otherwise a 1:1
                        // conversion named after the output identifier is made, with
                        // FormatOverride taking precedence over Format.
                        var conversion = (output.ConversionFunctionName != null ? session.GetConversion(output.ConversionFunctionName) : null)
                            ?? RationalConversion.CreateSimple1To1Conversion(output.Identifier, output.Units ?? string.Empty, output.FormatOverride ?? definition?.Format);
                        // A transient configuration exists in this session only and is not stored.
                        var configuration = session.CreateTransientConfiguration();
                        configuration.AddConversion(conversion);
                        configuration.AddParameter(new VirtualParameter(output.Identifier, output.Name, output.Description, maximum, minimum,
                            definition?.WarningMaximumValue ?? maximum, definition?.WarningMinimumValue ?? minimum, definition?.OffsetValue ?? 0, conversion.Name,
                            definition?.DataBitMask ?? 0, definition?.ErrorBitMask ?? 0, code, LanguageType.FdlSharp, output.ApplicationName));
                        configuration.Commit();
                        if (!outputParameters.TryGetValue(functionDefinition.InstanceIdentifier, out var added))
                        {
                            added = outputParameters[functionDefinition.InstanceIdentifier] = new List<(Session session, string identifier)>();
                        }

                        // Recorded so that removal takes out exactly this identifier from this
                        // session.
                        added.Add((session, output.Identifier));
                    }
                }
            }
        }

        /// <summary>
        /// Takes the function's output parameters out of the sessions they were added to.
        /// </summary>
        private void RemoveOutputParameters(Guid instanceIdentifier)
        {
            List<(Session session, string identifier)> added;
            lock (outputParameters)
            {
                // Taken out under the lock, so two removals never both act on the same list.
                if (!outputParameters.Remove(instanceIdentifier, out added))
                {
                    return;
                }
            }

            foreach (var (session, identifier) in added)
            {
                session.RemoveFilter(identifier);
            }
        }

        /// <summary>
        /// The function's code as a session works it out: its returned expression, with each input named without its
        /// application group ("$name") given its whole identifier ("$name:group") from the function's inputs.
        /// </summary>
        private static string SessionCode(IFunctionDefinition functionDefinition)
        {
            var code = ReturnedExpression((functionDefinition.ImplementationDefinition as IFdlFunctionImplementationDefinition)?.FunctionCode);
            // Inputs without an application group are left as written.
            foreach (var identifier in functionDefinition.InputParameterIdentifiers.Where(i => i.Contains(':')))
            {
                // For example, with input "speed:grp", "$speed * 2" becomes "$speed:grp * 2". The
                // lookahead skips "$speedMax" and "$speed:other". The evaluator keeps "$" in the
                // identifier from being read as a substitution.
                code = Regex.Replace(code, @"\$" + Regex.Escape(identifier.Substring(0, identifier.IndexOf(':'))) + @"(?![\w:])", m => "$" + identifier);
            }

            return code;
        }

        private static double Number(string value)
        {
            // Exponents such as "1e3" are accepted. "1,000" gives 0.
            return double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out var number) ? number : 0;
        }

        /// <summary>
        /// The output parameter of that name in the saved and built functions gets the new value.
        /// </summary>
        private void UpdateOutputParameterDefinition(string functionName, Action<FunctionOutputParameterDefinition> update)
        {
            // Union drops a definition held in both dictionaries, so an output is updated once.
            foreach (var outputParameterDefinition in savedFunctions.Values.Union(builtFunctions.Values)
                         .SelectMany(f => f.OutputParameterDefinitions.OfType<FunctionOutputParameterDefinition>())
                         .Where(o => o.Name == functionName))
            {
                update(outputParameterDefinition);
            }
        }
    }
}
