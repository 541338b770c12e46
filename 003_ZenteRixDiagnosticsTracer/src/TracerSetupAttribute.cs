/*
 * Marks a class or struct with a default tracer category and enabled flag. Subclasses inherit the
 * attribute, and CreateSetup merges call-site overrides over these defaults.
 */
namespace ZenteRix.Diagnostics.Tracer
{
    using System;

    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct, AllowMultiple = false, Inherited = true)]
    public sealed class TracerSetupAttribute : Attribute
    {
        public TracerSetupAttribute(string categoryName = "", bool isTracingEnabled = true)
        {
            this.CategoryName = categoryName;
            this.IsTracingEnabled = isTracingEnabled;
        }

        public string CategoryName { get; set; }

        public bool IsTracingEnabled { get; set; }

        internal TracerSetup CreateSetup(string categoryNameOverride = "", bool? isTracingEnabledOverride = null)
        {
            // A null, empty or whitespace category override keeps the attribute's category, and a
            // null enabled override keeps its flag. For example, overrides ("", false) on an
            // attribute ("Io", true) give "Io", disabled.
            var categoryName = !string.IsNullOrWhiteSpace(categoryNameOverride) ? categoryNameOverride : this.CategoryName;
            var isTracingEnabled = isTracingEnabledOverride ?? this.IsTracingEnabled;

            return new TracerSetup(categoryName, isTracingEnabled);
        }
    }
}
