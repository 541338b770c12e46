// Stand-in for Actipro's SyntaxEditor text framework: a language holding the services registered on it, found again by type.
using System;
using System.Collections.Generic;
using System.Linq;

namespace ActiproSoftware.Text.Implementation
{
    public class SyntaxLanguage : ISyntaxLanguage
    {
        private readonly List<KeyValuePair<Type, object>> services = new List<KeyValuePair<Type, object>>();

        public SyntaxLanguage(string key)
        {
            Key = key;
        }

        /// <summary>The language of plain text: no services.</summary>
        public static ISyntaxLanguage PlainText { get; } = new SyntaxLanguage("PlainText");

        public string Key { get; }

        public void RegisterService<T>(T service) where T : class
        {
            services.RemoveAll(s => s.Key == typeof(T));
            if (service != null)
                services.Add(new KeyValuePair<Type, object>(typeof(T), service));
        }

        /// <summary>The service registered under the type, else the last one registered that is of that type.</summary>
        public T GetService<T>() where T : class
        {
            var exact = services.FirstOrDefault(s => s.Key == typeof(T)).Value as T;
            return exact ?? services.Select(s => s.Value).OfType<T>().LastOrDefault();
        }

        public void RegisterIndentProvider(ActiproSoftware.Windows.Controls.SyntaxEditor.IIndentProvider indentProvider) => RegisterService(indentProvider);

        public void RegisterTextFormatter(ITextFormatter textFormatter) => RegisterService(textFormatter);

        public IEnumerable<T> GetServices<T>() where T : class
        {
            return services.Select(s => s.Value).OfType<T>().Distinct().ToList();
        }
    }
}
