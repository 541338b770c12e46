/*
 * A node of the file's parameter tree: parameters and nested subgroups keyed by name, both
 * starting empty so a group whose JSON omits either key iterates as empty.
 */
namespace ZenteRix.Plugins.Recorders.Common.Configuration.File
{
    using System.Collections.Generic;

    public sealed class Group
    {
        public Group()
        {
            this.SubGroups = new Dictionary<string, Group>();
            this.Parameters = new Dictionary<string, Parameter>();
        }

        public Dictionary<string, Parameter> Parameters { get; set; }
        public Dictionary<string, Group> SubGroups { get; set; }
    }
}
