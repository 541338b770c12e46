namespace PRIDETIX.SqlRace.Domain.VirtualParameters
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;
    using System.Text.RegularExpressions;

    using PRIDETIX.SqlRace.Common;

    /// <summary>
    /// A virtual parameter hierarchy.
    /// </summary>
    public class VirtualParameterHierarchy : IProvideHierarchy
    {
        /// <summary>
        /// Virtual Parameter application group
        /// </summary>
        private const string VirtualParameterApplicationGroup = ":VIRT";
        /// <summary>
        /// Shared by all instances and threads through static methods.
        /// </summary>
        static readonly SfdlTokenTransformer SfdlTransformer = new SfdlTokenTransformer();

        /// <summary>
        /// Initializes a new instance of the <see cref="VirtualParameterHierarchy"/> class.
        /// </summary>
        public VirtualParameterHierarchy()
        {
            this.Hierarchy = new List<IProvideHierarchy>();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="VirtualParameterHierarchy"/> class.
        /// </summary>
        /// <param name="identifier">The identifier.</param>
        /// <param name="type">The type.</param>
        public VirtualParameterHierarchy(string identifier, PdaType type)
            : this(identifier, type, string.Empty)
        { 
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="VirtualParameterHierarchy"/> class.
        /// </summary>
        /// <param name="identifier">The identifier.</param>
        /// <param name="type">The type.</param>
        /// <param name="functionCode">The function code.</param>
        public VirtualParameterHierarchy(string identifier, PdaType type, string functionCode)
        {
            this.Identifier = identifier;
            this.ParameterType = type;
            this.FunctionCode = functionCode;
            this.Hierarchy = new List<IProvideHierarchy>();
        }

        /// <summary>
        /// Gets or sets the function code.
        /// </summary>
        public string FunctionCode { get; set; }

        /// <summary>
        /// Gets or sets the hierarchy.
        /// </summary>
        public List<IProvideHierarchy> Hierarchy { get; set; }

        /// <summary>
        /// Gets or sets the identifier.
        /// </summary>
        public string Identifier { get; set; }

        /// <summary>
        /// Gets the identifiers.
        /// </summary>
        public List<string> Identifiers { get { return GetIdentifiers(); } }

        /// <summary>
        /// Gets or sets the type of the parameter.
        /// </summary>
        public PdaType ParameterType { get; set; }

        /// <summary>
        /// displays the virtual parameters hierarchy
        /// </summary>
        /// <returns>The display string</returns>
        public string Display()
        {
            return Display(this, 0);
        }

        /// <summary>
        /// Executes the virtual parameter at the current trace position.
        /// </summary>
        /// <param name="session">The session.</param>
        /// <returns></returns>
        public string Execute(Session session)
        {
            return DisplayWithExecute(session, this, 0);
        }

        /// <summary>
        /// Creates a hierarchy definition for the give virtual parameter identifier
        /// </summary>
        /// <param name="identifier">The virtual parameter identifier</param>
        /// <param name="session">The current session</param>
        /// <returns>The virtual parameter hierarchy</returns>
        public static VirtualParameterHierarchy Create(Session session, string identifier)
        {
            var hierarchy = new VirtualParameterHierarchy();

            try
            {
                if (Exists(session, identifier))
                {
                    var functionCode = GetFunctionCode(session, identifier);
                    // Matches each $name token followed by a space, operator, bracket or line
                    // break; a token ending the string with no trailing character is not matched.
                    var virtualParameters = Regex.Matches(functionCode, @"\$([a-zA-Z0-9:_]*)(?=[ ;\r\n^=|%!?*{}&~+-/()\[\]>><<])");
                    var pdaType = GetPdaType(functionCode, identifier);

                    hierarchy.Identifier = identifier;
                    // Function code is kept only for virtual entries; plain parameters show none.
                    hierarchy.FunctionCode = pdaType == PdaType.Virtual ? functionCode : string.Empty;
                    hierarchy.ParameterType = pdaType;
                    // Identifiers builds a new list on each read, so this Add does not change the
                    // hierarchy.
                    hierarchy.Identifiers.Add(identifier);

                    // Distinct keeps a token used several times in the formula from adding
                    // duplicate children.
                    foreach (var virtualParameter in virtualParameters.Cast<Match>().Select(x => x.Value).Distinct())
                    {
                        var currentParameter = SfdlTransformer.Process(virtualParameter);
                        // The identifier must equal the token or continue with ":", and only the
                        // first match is taken, e.g. "speed" matches "speed:A" but not "speedMax:B".
                        var tokenName = currentParameter.Replace("$", string.Empty);
                        var matchedParameters = session.Parameters.Where(csp => csp.Identifier == tokenName || csp.Identifier.StartsWith(tokenName + ":", StringComparison.Ordinal)).Take(1);
                        foreach (var matchedParameter in matchedParameters)
                        {
                            var vp = matchedParameter as VirtualParameter;
                            // Virtual dependencies recurse; a formula that refers back to itself
                            // would recurse without end.
                            hierarchy.Hierarchy.Add(vp == null ? new VirtualParameterHierarchy(matchedParameter.Identifier, PdaType.Parameter) : Create(session, vp.Identifier));
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure is logged and the partly built hierarchy is returned instead of
                // throwing.
                Log.Error(ex);
            }

            return hierarchy;
        }

        /// <summary>
        /// Executes the given virtual parameter at the current position in the session.
        /// </summary>
        /// <param name="session">The session.</param>
        /// <param name="identifier">The identifier.</param>
        /// <param name="numberOfSamples">The number of samples.</param>
        /// <param name="startTime">The start time stamp.</param>
        /// <param name="endTime">The end time stamp.</param>
        /// <returns>The execution result for the given identifier</returns>
        public static Dictionary<string, List<ExecutionResult>> Execute(Session session, string identifier, int numberOfSamples, long startTime, long endTime)
        {
            var execution = new Dictionary<string, List<ExecutionResult>>();

            var hierarchy = Create(session, identifier);
            // Identifiers lists the whole tree depth first, so a parameter used twice gets one
            // result per use under the same key.
            foreach (var ip in hierarchy.Identifiers)
            {
                var er = ExecutePda(session, ip, numberOfSamples, startTime, endTime);
                if (execution.ContainsKey(ip))
                {
                    execution[ip].Add(er);
                }
                else
                {
                    execution[ip] = new List<ExecutionResult> { er };
                }
            }

            return execution;
        }

        /// <summary>
        /// Displays the virtual parameters hierarchy
        /// </summary>
        /// <returns>The display string</returns>
        public override string ToString()
        {
            return Display(this, 0);
        }

        /// <summary>
        /// Displays the hierarchy definition of the given level
        /// </summary>
        /// <param name="vphierarchy">The current level in the trace hierarchy</param>
        /// <param name="indent">The level of the hierarchy to be displayed</param>
        /// <returns>The display string</returns>
        internal static string Display(IProvideHierarchy vphierarchy, int indent)
        {
            var display = new StringBuilder();
            var fc = string.IsNullOrEmpty(vphierarchy.FunctionCode) ? string.Empty : string.Format("[{0}]", vphierarchy.FunctionCode);
            var ind = string.Format("{0}:", new string(' ', indent));

            display.AppendLine(string.Format("{0} {1}::{2}     {3}", ind, vphierarchy.Identifier, vphierarchy.ParameterType, fc));
            // Each child level is indented five more spaces.
            foreach (var childLine in vphierarchy.Hierarchy.Select(child => Display(child, indent + 5)).Where(childLine => !string.IsNullOrEmpty(childLine)))
            {
                display.Append(childLine);
            }

            return display.ToString();
        }

        /// <summary>
        /// Displays the hierarchy definition of the given level and also executes the parameters at the current position in the session.
        /// </summary>
        /// <param name="session">The session.</param>
        /// <param name="vphierarchy">The current level of the hierarchy to be displayed</param>
        /// <param name="indent">The level of the hierarchy to be displayed</param>
        /// <returns>The diaplay string</returns>
        internal string DisplayWithExecute(Session session, IProvideHierarchy vphierarchy, int indent)
        {
            var display = new StringBuilder();
            var fc = string.IsNullOrEmpty(vphierarchy.FunctionCode) ? string.Empty : string.Format("[{0}]", vphierarchy.FunctionCode);
            var ind = string.Format("{0}:", new string(' ', indent));
            long eTime = session.EndTime;
            // Each node is read with one sample between the fastest lap start and the session end.
            var ret = ExecutePda(session, vphierarchy.Identifier, 1, session.LapCollection.FastestLap.StartTime, eTime);
            var values = vphierarchy.Hierarchy.Select(child => ExecutePda(session, child.Identifier, 1, session.LapCollection.FastestLap.StartTime, eTime)).Select(value =>
            {
                // A node with no samples shows NaN.
                if (value.Samples.Data == null) return double.NaN;
                return value.Samples.Data.FirstOrDefault();
            }).ToList();
            var retValue = ret.Samples.Data == null ? double.NaN : ret.Samples.Data.FirstOrDefault();
            // Child values are inserted in the order the children were added, which matches
            // formula token order only when each token matched one parameter.
            display.AppendLine(string.Format("{0} {1}::{2}     {3} [{4}{5}]", ind, vphierarchy.Identifier, vphierarchy.ParameterType, fc, retValue, ProcessValues(fc, values)));

            foreach (var childLine in vphierarchy.Hierarchy.Select(child => DisplayWithExecute(session, child, indent + 5)).Where(childLine => !string.IsNullOrEmpty(childLine)))
            {
                display.Append(childLine);
            }

            return display.ToString();
        }

        /// <summary>
        /// Gets the base parameters that make up a virtual parameter
        /// </summary>
        /// <param name="parameter">The virtual parameter to search</param>
        /// <param name="getParameter">Finding a assossiated source pda</param>
        /// <param name="getParameterNoFallback">Finding a assossiated source pda without virtual parameter lookup</param>
        /// <returns>The mathing base parameters</returns>
        internal static ParameterBase[] GetBaseParameters(VirtualParameter parameter, Func<string, ParameterBase> getParameter, Func<string, ParameterBase> getParameterNoFallback)
        {
            var sourceParameters = new Dictionary<string, ParameterBase>();
            try
            {
                MatchCollection virtualParameters = null;
                var virtualParametersCount = 0;
                try
                {
                    // A failing match is logged and treated as having no dependencies.
                    virtualParameters = Regex.Matches(parameter.FunctionCode, @"\$([a-zA-Z0-9:_]*)(?=[ ;\r\n^=|%!?*{}&~+-/()\[\]>><<])");
                    virtualParametersCount = virtualParameters.Count;
                }
                catch (Exception ex)
                {
                    Log.Error(ex.Message);
                }

                if (virtualParametersCount > 0 && virtualParameters != null)
                {
                    for (var i = 0; i < virtualParametersCount; i++)
                    {
                        var searchParameter = SfdlTransformer.Process(virtualParameters[i].Value);
                        var virtualParameter = searchParameter.Replace("$", string.Empty);
                        var processedName = FindParameterEx(virtualParameter, getParameter, getParameterNoFallback);
                        if (processedName == null)
                        {
                            // An unresolved name is kept with a null value, so the result array
                            // can hold nulls.
                            sourceParameters[virtualParameter] = null;
                            continue;
                        }

                        // A parameter already collected is not resolved again, which skips
                        // repeated tokens.
                        if (!sourceParameters.ContainsKey(processedName.Identifier))
                        {
                            if (processedName.ParameterType == PRIDETIX.SqlRace.Enumerators.ParameterType.Virtual)
                            {
                                // Virtual dependencies are flattened to their non-virtual base
                                // parameters; a null result from the recursion is skipped.
                                var virtualBaseParameters = GetBaseParameters((VirtualParameter)processedName, getParameter, getParameterNoFallback);
                                if (virtualBaseParameters != null)
                                {
                                    var len = virtualBaseParameters.Length;
                                    for (var j = 0; j < len; j++)
                                    {
                                        if (virtualBaseParameters[j] != null && virtualBaseParameters[j].ParameterType != PRIDETIX.SqlRace.Enumerators.ParameterType.Virtual)
                                        {
                                            sourceParameters[virtualBaseParameters[j].Identifier] = virtualBaseParameters[j];
                                        }
                                    }
                                }
                            }
                            else
                            {
                                sourceParameters[processedName.Identifier] = processedName;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex.Message);
                // Returns null on failure, unlike GetBaseParametersForSummary, which returns what
                // it collected.
                return null;
            }

            return sourceParameters.Values.ToArray();
        }

        /// <summary>
        /// Gets the base parameters that make up a virtual parameter
        /// </summary>
        /// <param name="parameter">The virtual parameter to search</param>
        /// <param name="sessionParameters">Parameters in a session</param>
        /// <returns>The mathing base parameters</returns>
        internal static ParameterBase[] GetBaseParametersForSummary(ParameterInfoSummary parameter, IEnumerable<ParameterBase> sessionParameters)
        {
            var sourceParameters = new Dictionary<string, ParameterBase>();
            try
            {
                var sessParameter = sessionParameters.ToArray();
                MatchCollection virtualParameters = null;
                var virtualParametersCount = 0;
                try
                {
                    virtualParameters = Regex.Matches(parameter.FunctionCode, @"\$([a-zA-Z0-9:_]*)(?=[ ;\r\n^=|%!?*{}&~+-/()\[\]>><<])");
                    virtualParametersCount = virtualParameters.Count;
                }
                catch (Exception ex)
                {
                    Log.Error(ex.Message);
                }

                if (virtualParametersCount > 0 && virtualParameters != null)
                {
                    for (var i = 0; i < virtualParametersCount; i++)
                    {
                        var searchParameter = SfdlTransformer.Process(virtualParameters[i].Value);
                        var processedName = FindParameter(searchParameter.Replace("$", string.Empty), sessParameter);
                        if (processedName != null && !sourceParameters.ContainsKey(processedName.Identifier))
                        {
                            if (processedName.ParameterType == PRIDETIX.SqlRace.Enumerators.ParameterType.Virtual)
                            {
                                // Unlike GetBaseParameters, a null result from the recursion is
                                // not checked here.
                                var virtualBaseParameters = GetBaseParametersForSummary((ParameterInfoSummary)processedName, sessParameter);
                                var len = virtualBaseParameters.Length;
                                for (var j = 0; j < len; j++)
                                {
                                    if (virtualBaseParameters[j] != null && virtualBaseParameters[j].ParameterType != PRIDETIX.SqlRace.Enumerators.ParameterType.Virtual)
                                    {
                                        sourceParameters[virtualBaseParameters[j].Identifier] = virtualBaseParameters[j];
                                    }
                                }
                            }
                            else
                            {
                                sourceParameters[processedName.Identifier] = processedName;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex.Message);
            }

            return sourceParameters.Values.ToArray();
        }

        /// <summary>
        /// Gets the identifiers.
        /// </summary>
        /// <returns>The collection of identifiers at the current level of the hierarchy</returns>
        internal List<string> GetIdentifiers()
        {
            return GetIdentifiers(this);
        }

        /// <summary>
        /// Gets the identifiers.
        /// </summary>
        /// <param name="vphierarchy">The vp hierarchy.</param>
        /// <returns>
        /// The collection of identifiers at the given level in the hierarchy
        /// </returns>
        internal List<string> GetIdentifiers(IProvideHierarchy vphierarchy)
        {
            var identifiers = new List<string> { vphierarchy.Identifier };
            foreach (var child in vphierarchy.Hierarchy)
            {
                identifiers.AddRange(GetIdentifiers(child));
            }

            return identifiers;
        }

        /// <summary>
        /// Processes the values.
        /// </summary>
        /// <param name="functionCode">The function code.</param>
        /// <param name="values">The values.</param>
        /// <returns>
        /// The processed string
        /// </returns>
        internal static string ProcessValues(string functionCode, List<double> values)
        {
            var processedString = functionCode;
            var virtualParameters = Regex.Matches(functionCode, @"\$([a-zA-Z0-9:_]*)(?=[ ;\r\n^=|%!?*{}&~+-/()\[\]>><<])");
            int count = 0;
            foreach (var virtualParameter in virtualParameters.Cast<Match>().Select(x => x.Value).Distinct())
            {
                // Values are taken by distinct-token index; tokens beyond the available values
                // are left as written.
                if (count >= values.Count)
                {
                    break;
                }

                processedString = Regex.Replace(processedString, Regex.Escape(virtualParameter) + "(?![a-zA-Z0-9:_])", Convert.ToString(values[count]));
                count++;
            }

            if (!string.IsNullOrEmpty(processedString))
            {
                // A formula text is prefixed with " = " for display; an empty one stays empty.
                processedString = string.Format(" = {0}", processedString);
            }

            return processedString;
        }

        /// <summary>
        /// Executes the PDA at the current position in the session.
        /// </summary>
        /// <param name="session">The session.</param>
        /// <param name="identifier">The identifier.</param>
        /// <param name="numberOfSamples">The number of samples.</param>
        /// <param name="startTime">The start time stamp.</param>
        /// <param name="endTime">The end time stamp.</param>
        /// <returns>The execution result of the given pda at the current position in the session</returns>
        static ExecutionResult ExecutePda(SessionBase session, string identifier, int numberOfSamples, long startTime, long endTime)
        {
            var functionCode = GetFunctionCode(session, identifier);

            using (var sourcePda = session.CreateParameterDataAccess(identifier))
            {
                // Reads at most numberOfSamples samples in the window; no samples gives a
                // SampleData with null arrays.
                var values = sourcePda.GetSamplesBetween(startTime, endTime, numberOfSamples);
                if (values.SampleCount > 0)
                {
                    return new ExecutionResult
                    {
                        FunctionCode = functionCode,
                        Samples = new SampleData
                        {
                            Identifier = identifier,
                            Time = values.Timestamp,
                            Data = values.Data,
                            Status = values.DataStatus
                        }
                    };
                }
            }

            return new ExecutionResult { FunctionCode = functionCode, Samples = new SampleData() };
        }

        /// <summary>
        /// Determines whether the given identifier exists in this session.
        /// </summary>
        /// <param name="session">The session.</param>
        /// <param name="identifier">The identifier.</param>
        /// <returns>True if exist</returns>
        static bool Exists(Session session, string identifier)
        {
            return session.GetParameterOrDefault(identifier) != null;
        }

        /// <summary>
        /// Finds the specified multi-parameter in the given parameter array.
        /// </summary>
        /// <param name="identifierToFind">The multi-parameter to search.</param>
        /// <param name="listTosearch">The parameter array to be searched.</param>
        /// <returns>
        /// The matching parameter
        /// </returns>
        static ParameterBase FindParameter(string identifierToFind, ParameterBase[] listTosearch)
        {
            for (var i = 0; i < listTosearch.Length; ++i)
            {
                // A name holding ":" must match the full identifier; otherwise only the part
                // before the first ":" is compared, e.g. "speed" matches "speed:A".
                if (identifierToFind.Contains(":"))
                {
                    if (listTosearch[i].Identifier == identifierToFind)
                    {
                        return listTosearch[i];
                    }
                }
                else
                {
                    var parts = listTosearch[i].Identifier.Split(new[] { ":" }, StringSplitOptions.RemoveEmptyEntries);
                    if (parts.Length >= 1 && parts[0] == identifierToFind)
                    {
                        return listTosearch[i];
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Finds the specified parameter based on the identifier.
        /// </summary>
        /// <param name="identifierToFind">The identifier to find.</param>
        /// <param name="getParameter">Backup getParameter that falls back to virtual if not found by the first getParameter method</param>
        /// <param name="getParameterNoFallback">Backup getParameter that won't fallback to virtual lookup if not found</param>
        /// <returns>The ParameterBase with the given identifier</returns>
        private static ParameterBase FindParameterEx(string identifierToFind, Func<string, ParameterBase> getParameter, Func<string, ParameterBase> getParameterNoFallback)
        {
            ParameterBase parameter = getParameter(identifierToFind);
            if (parameter == null)
            {
                TryFindVirtualParameter(identifierToFind, getParameterNoFallback, out parameter);
            }

            return parameter;
        }

        /// <summary>
        /// Gets the function code.
        /// </summary>
        /// <param name="session">The session.</param>
        /// <param name="identifier">The identifier.</param>
        /// <returns>
        /// The function code
        /// </returns>
        static string GetFunctionCode(SessionBase session, string identifier)
        {
            var virtualParameterIdentifier = string.Format("{0}", identifier.Replace("$", string.Empty));
            // The identifier must equal the name or continue with ":"; the first such parameter is
            // taken, and a non-virtual match or one with empty code returns the identifier itself.
            var parameter = session.Parameters.FirstOrDefault(c => c.Identifier == virtualParameterIdentifier || c.Identifier.StartsWith(virtualParameterIdentifier + ":", StringComparison.Ordinal)) as VirtualParameter;
            if (parameter != null && !string.IsNullOrEmpty(parameter.FunctionCode))
            {
                return parameter.FunctionCode;
            }

            return identifier;
        }

        /// <summary>
        /// Gets the type of the pda based on the code string.
        /// </summary>
        /// <param name="codeString">The code string.</param>
        /// <param name="identifier">The identifier.</param>
        /// <returns>
        /// The pda type
        /// </returns>
        static PdaType GetPdaType(string codeString, string identifier)
        {
            // GetFunctionCode returns the identifier when there is no code, so equality here means
            // a plain parameter.
            if (string.IsNullOrEmpty(codeString) || codeString.Equals(identifier))
            {
                return PdaType.Parameter;
            }

            return PdaType.Virtual;
        }

        /// <summary>
        /// Fallback for the parameter search to include only Virtual parameters
        /// The VirtualParameters in the vParameters selection always have the VirtualParameterApplicationGroup in this case so
        /// in order to prevent getting the Parameter if the virtual cannot be found
        /// </summary>
        /// <param name="identifierToFind">The identifier to find.</param>
        /// <param name="getParameter">The get parameter.</param>
        /// <param name="parameter">The resultant parameter.</param>
        private static void TryFindVirtualParameter(string identifierToFind, Func<string, ParameterBase> getParameter, out ParameterBase parameter)
        {
            // Virtual parameters are looked up under the ":VIRT" group suffix, e.g. "speed"
            // becomes "speed:VIRT".
            identifierToFind = identifierToFind + VirtualParameterApplicationGroup;
            parameter = getParameter(identifierToFind);
        }

        /// <summary>
        /// The sample data structure of a virtual parameter execution result
        /// </summary>
        public struct SampleData
        {
            /// <summary>
            /// Gets or sets the identifier.
            /// </summary>
            public string Identifier { get; set; }

            /// <summary>
            /// Gets or sets the times.
            /// </summary>
            public long[] Time { get; set; }

            /// <summary>
            /// Gets or sets the data.
            /// </summary>
            public double[] Data { get; set; }

            /// <summary>
            /// Gets or sets the status.
            /// </summary>
            public SELNEVO.Core.DataStatusType[] Status { get; set; }

            /// <summary>
            /// To the string.
            /// </summary>
            /// <returns>
            /// The data as a string comma delimitted
            /// </returns>
            public override string ToString()
            {
                if (this.Data != null && this.Data.Any())
                {
                    // Invariant culture keeps the decimal point independent of the machine locale.
                    return string.Format("{0}", string.Join(",", this.Data.Select(x => x.ToString(System.Globalization.CultureInfo.InvariantCulture)).ToArray()));
                }

                return string.Empty;
            }
        }

        /// <summary>
        /// An execution result returned when a virtual parameter at current position in the session
        /// </summary>
        public class ExecutionResult
        {
            /// <summary>
            /// Gets or sets the function code.
            /// </summary>
            public string FunctionCode { get; set; }

            /// <summary>
            /// Gets or sets the samples.
            /// </summary>
            public SampleData Samples { get; set; }

            /// <summary>
            /// To the string.
            /// </summary>
            /// <returns>
            /// The string output of the execution result
            /// </returns>
            public override string ToString()
            {
                return string.Format("{0}, Data:[{1}]", this.FunctionCode, this.Samples);
            }
        }
    }
}
