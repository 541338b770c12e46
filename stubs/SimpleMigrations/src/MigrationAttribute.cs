// Stand-in for Simple.Migrations' MigrationAttribute: marks a Migration class with its version and description.
using System;

namespace SimpleMigrations
{
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
    public sealed class MigrationAttribute : Attribute
    {
        public MigrationAttribute(long version, string description = null)
        {
            Version = version;
            Description = description;
        }

        public long Version { get; }

        public string Description { get; }
    }
}
