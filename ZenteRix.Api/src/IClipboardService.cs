using System.Collections.Generic;

namespace ZenteRix.Api
{
    /// <summary>
    /// The clipboard: text, and items of the program (displays, ...) copied by the user.
    /// </summary>
    public interface IClipboardService
    {
        void CopyToClipboard(string text);

        IEnumerable<T> GetItemsOfType<T>();
    }
}
