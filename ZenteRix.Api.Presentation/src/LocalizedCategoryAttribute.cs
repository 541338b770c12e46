using System;
using System.ComponentModel;
using System.Reflection;

namespace ZenteRix.Api.Presentation
{
    /// <summary>
    /// A category read from a resource class: the named static string property of the resource type.
    /// </summary>
    [AttributeUsage(AttributeTargets.All)]
    public sealed class LocalizedCategoryAttribute : CategoryAttribute
    {
        public LocalizedCategoryAttribute(string resourceName, Type resourceType)
            : base(ReadResource(resourceName, resourceType))
        {
        }

        private static string ReadResource(string resourceName, Type resourceType)
        {
            var property = resourceType.GetProperty(resourceName, BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic);
            return property?.GetValue(null) as string ?? resourceName;
        }
    }
}
