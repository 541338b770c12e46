// Stand-in for Actipro's SyntaxEditor: the application-wide highlighting style registry.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ActiproSoftware.Text;

namespace ActiproSoftware.Windows.Controls.SyntaxEditor.Highlighting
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

        public IEnumerable<IClassificationType> ClassificationTypes
        {
            get
            {
                lock (entries)
                    return entries.Values.Select(e => e.Key).ToList();
            }
        }

        public void Unregister(IClassificationType classificationType)
        {
            lock (entries)
                entries.Remove(classificationType.Key);
        }

        /// <summary>Styles exported from Visual Studio (.vssettings); the tree holds no such file, so the stand-in reads none.</summary>
        public void ImportHighlightingStyles(Stream stream)
        {
            throw new System.NotSupportedException("Highlighting style files are not read by the syntax editor stand-in.");
        }

        public void Register(IClassificationType classificationType, IHighlightingStyle style)
        {
            lock (entries)
                entries[classificationType.Key] = new KeyValuePair<IClassificationType, IHighlightingStyle>(classificationType, style);
        }
    }
}
