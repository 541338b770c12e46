// Stand-in for Actipro's SyntaxEditor: the classification types of the editor's own display items (plain text and selected text), registered with default styles.
using System.Collections.Generic;
using ActiproSoftware.Text;
using ActiproSoftware.Text.Implementation;
using ActiproSoftware.Windows.Controls.SyntaxEditor.Highlighting.Implementation;

namespace ActiproSoftware.Windows.Controls.SyntaxEditor.Highlighting
{
    public class DisplayItemClassificationTypeProvider
    {
        private readonly IHighlightingStyleRegistry registry;

        public DisplayItemClassificationTypeProvider() : this(null)
        {
        }

        public DisplayItemClassificationTypeProvider(IHighlightingStyleRegistry registry)
        {
            this.registry = registry ?? AmbientHighlightingStyleRegistry.Instance;
        }

        public IEnumerable<IClassificationType> RegisterAll()
        {
            var types = new List<IClassificationType>();
            foreach (var key in new[] { "PlainText", "SelectedText" })
            {
                var type = registry.GetClassificationType(key);
                if (type == null)
                {
                    type = new ClassificationType(key, key);
                    registry.Register(type, new HighlightingStyle());
                }
                types.Add(type);
            }
            return types;
        }
    }
}
