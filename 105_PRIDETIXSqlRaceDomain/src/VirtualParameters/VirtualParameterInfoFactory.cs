namespace PRIDETIX.SqlRace.Domain.VirtualParameters
{
    using System;
    using System.Collections.Generic;
    using System.Collections.Immutable;

    using MELRONIX.DataPlatforms.Functions.Internal.Virtuals.Fdl.PostProcessing;
    using MELRONIX.DataPlatforms.Functions.Services.SECU;
    using MELRONIX.DataPlatforms.Functions.Services.Virtuals;

    using PRIDETIX.SqlRace.Common;
    using PRIDETIX.SqlRace.Enumerators;

    internal static class VirtualParameterInfoFactory
    {
        private static readonly CSharpVirtualParameterCompilerService CSharpVirtualParameterCompilerService = new CSharpVirtualParameterCompilerService();

        private static readonly VirtualParameterContextService VirtualParameterContextService = new VirtualParameterContextService();
        
        private static readonly ExpressionCodeGenerator ExpressionCodeGenerator = new ExpressionCodeGenerator();

        private static readonly ExpressionJsonSerializer ExpressionJsonSerializer = new ExpressionJsonSerializer();

        /// <summary>
        /// Expression-tree code is deserialized from JSON and turned into function text, taking its
        /// parameter identifiers as dependencies; other languages go through the context service,
        /// which yields the text and source identifiers. Exceptions from these steps leave the
        /// method.
        /// </summary>
        public static bool TryCreateInfo(Session session, string pdaIdentifier, string code, LanguageType language, IImmutableList<string> applicationGroupNames, out VirtualParameterInfo virtualParameterInfo)
        {
            string functionText;
            var dependentVariables = new List<string>();
            // Set first so the false return leaves the out value null.
            virtualParameterInfo = null;

            if (language == LanguageType.ExpressionTree)
            {
                var expression = ExpressionJsonSerializer.Deserialize(code);

                functionText = ExpressionCodeGenerator.Generate(expression.Code);
                
                dependentVariables.AddRange(expression.ParameterIdentifiers);
            }
            else
            {
                var virtualParameterContext = VirtualParameterContextService.Create(
                        language.ToMa(),
                        code,
                        applicationGroupNames);

                functionText = virtualParameterContext.FunctionText;

                dependentVariables.AddRange(virtualParameterContext.SourceIdentifiers);
            }

            var sourcePdas = CreateSourcePdaList(session, pdaIdentifier, dependentVariables);
            // Source PDA creation failures yield an empty list, so any dependency then gives a
            // mismatch; e.g. 3 identifiers but 2 PDAs returns false. With no dependencies an empty
            // list passes.
            if (sourcePdas.Count != dependentVariables.Count)
            {
                Log.Debug("Mismatch in Source PDA List Count for [{0}] in Session [{1}]: Expected {2}, Actual {3}",
                    pdaIdentifier, session.Key, dependentVariables.Count, sourcePdas.Count);

                return false;
            }
            
            // Compilation runs only after the count check; if Compile throws, virtualParameterInfo
            // is never assigned and stays null.
            virtualParameterInfo = new VirtualParameterInfo
                   {
                       PdaIdentifier = pdaIdentifier,
                       SessionKey = session.Key,
                       FunctionText = functionText,
                       CompiledFunction = CSharpVirtualParameterCompilerService.Compile(functionText),
                       SourcePdas = sourcePdas
                   };

            return true;
        }

        private static List<ParameterDataAccessBase> CreateSourcePdaList(Session session, string pdaIdentifier, IList<string> sourceIdentifiers)
        {
            var sourcePdas = new List<ParameterDataAccessBase>();

            // Any exception from the factory is logged and the empty list returned instead,
            // leaving TryCreateInfo's count check to reject it.
            try
            {
                sourcePdas = SourcePdaFactory.CreateSourcePdaList(pdaIdentifier, sourceIdentifiers, session);
            }
            catch (Exception ex)
            {
                Log.Error(ex);
            }

            return sourcePdas;
        }
    }
}
