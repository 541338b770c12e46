using System.Collections.Generic;
using System.Linq;
using ZenteRix.Api;

namespace ZenteRix.Client.Presentation.Clipboard
{
    /// <summary>
    /// <see cref="IClipboardService"/> over the system clipboard: text is copied as text; items of the program are read
    /// from the clipboard's data of the format named after their type (one item or several).
    /// </summary>
    public sealed class ClipboardService : IClipboardService
    {
        public void CopyToClipboard(string text)
        {
            System.Windows.Clipboard.SetText(text ?? string.Empty);
        }

        public IEnumerable<T> GetItemsOfType<T>()
        {
            var format = typeof(T).FullName;
            if (!System.Windows.Clipboard.ContainsData(format))
            {
                return Enumerable.Empty<T>();
            }

            return System.Windows.Clipboard.GetData(format) switch
            {
                T item => new[] { item },
                IEnumerable<T> items => items.ToList(),
                _ => Enumerable.Empty<T>()
            };
        }
    }
}
