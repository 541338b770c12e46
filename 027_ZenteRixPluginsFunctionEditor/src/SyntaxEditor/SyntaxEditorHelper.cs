using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Reflection;

using ActiproSoftware.Text;
using ActiproSoftware.Text.Implementation;
using ActiproSoftware.Text.Lexing;
using ActiproSoftware.Windows.Controls.SyntaxEditor;
using ActiproSoftware.Windows.Controls.SyntaxEditor.Highlighting;
using ActiproSoftware.Windows.Controls.SyntaxEditor.IntelliPrompt;
using ActiproSoftware.Windows.Controls.SyntaxEditor.IntelliPrompt.Implementation;
using ActiproSoftware.Windows.Themes;

namespace ZenteRix.Plugins.FunctionEditor.SyntaxEditor
{
    [ExcludeFromCodeCoverage]
    internal static class SyntaxEditorHelper
    {
        /// <summary>
        /// Embedded resource names are the default namespace plus folder path joined by dots, so a
        /// file added under Languages/Definitions must be looked up with this prefix.
        /// </summary>
        const string DefinitionPath = "ZenteRix.Plugins.FunctionEditor.Languages.Definitions.";
        const string SnippetsPath = "ZenteRix.Plugins.FunctionEditor.Languages.Snippets.";
        const string ThemesPath = "ZenteRix.Plugins.FunctionEditor.Languages.Themes.";
        const string XmlSchemasPath = "ZenteRix.Plugins.FunctionEditor.Languages.XmlSchemas.";

        private static bool isDarkThemeActive;

        #region Public Methods


        /// <summary>
        /// Initializes a language from a definition embedded as a resource stream.
        /// </summary>
        /// <param name="language">The language.</param>
        /// <param name="filename">The filename, including the (.langdef) extension.</param>
        public static void InitializeLanguageFromResourceStream(ISyntaxLanguage language, string filename)
        {
            // The filename must include its extension, for example "C.langdef" gives the full
            // resource name ending in "Definitions.C.langdef".
            string resourceStreamName = DefinitionPath + filename;

            using (Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream(resourceStreamName))
            {
                // A missing resource leaves the language as it was and still falls through to the
                // lexer access below.
                if (stream == null)
                    return;

                new SyntaxLanguageDefinitionSerializer().InitializeFromStream(language, stream);
            }

            // Access the Lexer object to initialize the language
            language.GetLexer();
        }


        /// <summary>
        /// Loads a language from a definition embedded as a resource stream.
        /// </summary>
        /// <param name="filename">The filename, including the (.langdef) extension.</param>
        /// <returns>If the language could be loaded, it is returned; otherwise, <see cref="SyntaxLanguage.PlainText"/> is returned.</returns>
        public static ISyntaxLanguage LoadLanguageDefinitionFromResourceStream(string filename)
        {
            string resourceStreamName = DefinitionPath + filename;

            // Loading returns a new language instance and never throws for a missing resource.
            using (Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream(resourceStreamName))
            {
                if (stream != null)
                    return new SyntaxLanguageDefinitionSerializer().LoadFromStream(stream);
            }

            // Callers get plain text rather than null when the definition is not embedded.
            return SyntaxLanguage.PlainText;
        }


        /// <summary>
        /// Updates the <see cref="AmbientHighlightingStyleRegistry.Instance"/> singleton registry for the
        /// Dark theme if that theme is active.
        /// </summary>
        /// <remarks>Note: This method needs to be called before the <see cref="LoadLanguageDefinitionFromResourceStream"/>(C.langdef) method as that
        /// is where highlight styles are initially registered.
        /// </remarks>
        public static void UpdateHighlightingStyleRegistryForThemeChange()
        {
            // The previous value lets repeated calls with an unchanged theme do nothing, since
            // re-registering styles is costly.
            var prevThemeActive = isDarkThemeActive;

            isDarkThemeActive = ThemeManager.CurrentTheme == ThemeName.Dark.ToString();

            if (isDarkThemeActive != prevThemeActive)
            {
                // ToArray copies the types first because unregistering while enumerating the live
                // collection would change it mid-loop.
                foreach (IClassificationType classificationType in AmbientHighlightingStyleRegistry.Instance.ClassificationTypes.ToArray())
                {
                    AmbientHighlightingStyleRegistry.Instance.Unregister(classificationType);
                }

                // Register the standard text display item classification types.
                new DisplayItemClassificationTypeProvider().RegisterAll();

                // Loading C.langdef registers its classification types with their default styles
                // again, so it must run after the registry is cleared and before the dark styles
                // are imported.
                LoadLanguageDefinitionFromResourceStream("C.langdef");

                // Dark styles are imported last so they override the defaults just registered;
                // switching back to light keeps only those defaults.
                if (isDarkThemeActive)
                {
                    string resourceStreamName = "ZenteRix.Plugins.FunctionEditor.Languages.Themes.Dark.vssettings";

                    using (Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream(resourceStreamName))
                    {
                        if (stream != null)
                            AmbientHighlightingStyleRegistry.Instance.ImportHighlightingStyles(stream);
                    }
                }
            }
        }


        /// <summary>
        /// Loads a code snippet folder from files embedded in resource streams.
        /// </summary>
        /// <param name="folderName">The new folder's name.</param>
        /// <param name="paths">The folder's items' resource stream paths to be loaded as items.</param>
        private static ICodeSnippetFolder LoadCodeSnippetFolderFromResources(string folderName, string[] paths)
        {
            // Items from every path go into this one folder in the order the paths are given;
            // missing resources and empty results are skipped silently.
            ICodeSnippetFolder result = new CodeSnippetFolder(folderName);
            CodeSnippetSerializer serializer = new CodeSnippetSerializer();

            foreach (string item in paths)
            {
                using (Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream(item))
                {
                    if (stream != null)
                    {
                        var codeSnippets = serializer.LoadFromStream(stream);

                        if (codeSnippets != null)
                        {
                            foreach (ICodeSnippet codeSnippet in codeSnippets)
                            {
                                result.Items.Add(codeSnippet);
                            }
                        }
                    }
                }
            }

            return result;
        }
        #endregion
    }
}
