// Stand-in for Actipro's SyntaxEditor: the application-wide highlighting style registry.
using System.Collections.Generic;
using ActiproSoftware.Text;

namespace ActiproSoftware.Windows.Controls.SyntaxEditor.Highlighting.Implementation
{
    public class AmbientHighlightingStyleRegistry : IHighlightingStyleRegistry
    {
        private readonly Dictionary<string, KeyValuePair<IClassificationType, IHighlightingStyle>> entries = new Dictionary<string, KeyValuePair<IClassificationType, IHighlightingStyle>>();

        public static AmbientHighlightingStyleRegistry Instance { get; } = new AmbientHighlightingStyleRegistry();

        public IClassificationType GetClassificationType(string key)
        {
            lock (entries)
                return entries.TryGetValue(key, out var entry) ? entry.Key : null;
        }

        public void Register(IClassificationType classificationType, IHighlightingStyle style)
        {
            lock (entries)
                entries[classificationType.Key] = new KeyValuePair<IClassificationType, IHighlightingStyle>(classificationType, style);
        }
    }
}
