/*
 * Finds an exported type named FunctionTemplate in an assembly, creates it through its
 * parameterless constructor and uses it as an IFunctionTemplate. Run builds a text report for the
 * assembly held by the instance, listing every exported type and then the result of calling
 * GetValue with the single argument 1. The static GetFunctionInstance does the same lookup for any
 * assembly and returns the instance, or null when no such type exists.
 */
using System;
using System.Reflection;
using System.Text;

namespace PRIDETIX.SqlRace.Domain.Functions
{
    class FunctionRunner
    {
        private readonly Assembly functionAssembly;
        public FunctionRunner(Assembly functionAssembly)
        {
            this.functionAssembly = functionAssembly;
        }

        public string Run()
        {
            var FunctionTemplateType = (Type)null;
            StringBuilder sb = new StringBuilder();
            var assembly_Types = functionAssembly.GetExportedTypes();
            foreach (var type in assembly_Types)
            {
                sb.AppendLine(type.ToString());
                // Matching uses the simple name only and ignores the namespace, so if several
                // exported types share that name, the last one enumerated wins.
                if (type.Name == "FunctionTemplate")
                    FunctionTemplateType = type;
            }

            sb.AppendLine("Attempt to invoke function....");
            if (FunctionTemplateType != null)
            {
                // The cast throws InvalidCastException if the type found does not implement
                // IFunctionTemplate.
                IFunctionTemplate FunctionInstance_1 = (IFunctionTemplate)Activator.CreateInstance(FunctionTemplateType);
                double[] fParam1 = { 1 };
                sb.AppendLine(string.Format("Result: {0}", FunctionInstance_1.GetValue(fParam1)));
            }
            return sb.ToString();
        }

        public static IFunctionTemplate GetFunctionInstance(Assembly compiledAssembly)
        {
            var FunctionTemplateType = (Type)null;
            var assembly_Types = compiledAssembly.GetExportedTypes();
            foreach (var type in assembly_Types)
            {                
                if (type.Name == "FunctionTemplate")
                    FunctionTemplateType = type;
            }

            if (FunctionTemplateType != null)
            {
                return (IFunctionTemplate)Activator.CreateInstance(FunctionTemplateType);
            }
            return null;
        }
    }
}
