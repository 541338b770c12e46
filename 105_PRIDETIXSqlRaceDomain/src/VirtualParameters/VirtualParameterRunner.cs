/*
 * Instantiates, through its parameterless constructor, the first exported type in a compiled
 * assembly that is assignable to IVirtualTemplate, and returns null when there is none.
 */
using System;
using System.Linq;
using System.Reflection;

namespace PRIDETIX.SqlRace.Domain.VirtualParameters
{
    public class VirtualParameterRunner
    {
        public static IVirtualTemplate GetFunctionInstance(Assembly compiledAssembly)
        {
            var type = compiledAssembly.GetExportedTypes().FirstOrDefault(x => typeof(IVirtualTemplate).IsAssignableFrom(x));
            if (type != null)
            {
                return (IVirtualTemplate)Activator.CreateInstance(type);
            }
            return null;
        }
    }
}
