namespace ZenteRix.Plugins.FunctionEditor.Languages.FDL.Language {
    using System;
    using System.CodeDom.Compiler;
    using System.Linq;
    using System.Reflection;
    using ActiproSoftware.Text.Lexing;
    using ActiproSoftware.Text.Lexing.Implementation;


    /// <summary>
    /// Represents a collection of UI lexical state IDs for the FDL language.
    /// </summary>
    [GeneratedCode("LanguageDesigner", "17.1.651.0")]
    public class FdlLexicalStateId : LexicalStateIdProviderBase {
        /// <summary>
        /// Represents the default UI lexical state.
        /// </summary>
        public const int Default = 1;

        /// <summary>
        /// Represents that a primary string is being lexed.
        /// </summary>
        [DescriptionAttribute("Primary string")]
        public const int PrimaryString = 2;

        /// <summary>
        /// Represents that a single-line comment is being lexed.
        /// </summary>
        [DescriptionAttribute("Single-line comment")]
        public const int SingleLineComment = 3;

        /// <summary>
        /// Represents that a multi-line comment is being lexed.
        /// </summary>
        [DescriptionAttribute("Multi-line comment")]
        public const int MultiLineComment = 4;

        // Special attribute that adds a custom description of a lexical state ID
        private class DescriptionAttribute : Attribute {

            private string descriptionValue;

            public DescriptionAttribute(string descriptionValue) {
                this.descriptionValue = descriptionValue;
            }

            public string Description {
                get { return this.descriptionValue; }
            }
        }

        /// <summary>
        /// Gets the minimum (inclusive) UI lexical state ID that the provider contains.
        /// </summary>
        /// <value>The minimum (inclusive) UI lexical state ID that the provider contains.</value>
        public override int MinId {
            get { return Default; }
        }

        /// <summary>
        /// Gets the maximum (inclusive) UI lexical state ID that the provider contains.
        /// </summary>
        /// <value>The maximum (inclusive) UI lexical state ID that the provider contains.</value>
        public override int MaxId {
            get { return MultiLineComment; }
        }

        /// <summary>
        /// Returns a value indicating if the specified UI lexical state ID is contained by the provider.
        /// </summary>
        /// <param name="id">An integer identifier that uniquely represents a UI lexical state.</param>
        /// <returns><see langword="true"/> if the UI lexical state ID is contained by the provider; otherwise, <see langword="false"/>.</returns>
        public override bool ContainsId(int id) {
            return ((id >= this.MinId) && (id <= this.MaxId));
        }

        private static FieldInfo[] GetFields() {
            // Use a GetFields that does not go up the inheritance tree
            return typeof(FdlLexicalStateId).GetFields(BindingFlags.Public | BindingFlags.Static);
        }

        /// <summary>
        /// Returns the description for the specified UI lexical state ID.
        /// </summary>
        /// <param name="id">An integer identifier that uniquely represents a UI lexical state.</param>
        /// <returns>The description for the specified UI lexical state ID or <see langword="null"/> if the specified ID is not supported.</returns>
        public override string GetDescription(int id) {
            foreach (var field in GetFields()) {
                if (id.Equals(field.GetValue(null))) {
                    var descriptionAttribute = field.GetCustomAttributes(typeof(DescriptionAttribute), false).FirstOrDefault() as DescriptionAttribute;
                    if (descriptionAttribute != null) {
                        return descriptionAttribute.Description;
                    }
                    else {
                        return field.Name;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Gets the key representation of the specified UI lexical state ID.
        /// </summary>
        /// <param name="id">An integer identifier that uniquely represents a UI lexical state.</param>
        /// <returns>The key representation of the specified UI lexical state ID.</returns>
        public override string GetKey(int id) {
            foreach (var field in GetFields()) {
                if (id.Equals(field.GetValue(null))) {
                    return field.Name;
                }
            }
            return null;
        }
    }
}
