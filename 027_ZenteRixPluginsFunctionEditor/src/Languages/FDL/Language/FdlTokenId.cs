namespace ZenteRix.Plugins.FunctionEditor.Languages.FDL.Language {
    using System;
    using System.Linq;
    using System.CodeDom.Compiler;
    using System.Reflection;
    using ActiproSoftware.Text.Lexing;
    using ActiproSoftware.Text.Lexing.Implementation;


    /// <summary>
    /// Represents a collection of lexical token IDs for the FDL language.
    /// </summary>
    [GeneratedCode("LanguageDesigner", "17.1.651.0")]
    public class FdlTokenId : TokenIdProviderBase {
        /// <summary>
        /// Represents whitespace.
        /// </summary>
        public const int Whitespace = 1;

        /// <summary>
        /// Represents bit shift assignment operators.
        /// </summary>
        public const int BitShiftAssignment = 2;

        /// <summary>
        /// Represents operators >>>, >>, <<.
        /// </summary>
        public const int Bitshift = 3;

        /// <summary>
        /// Represents operators ||, &&.
        /// </summary>
        public const int LogicalOperator = 4;

        /// <summary>
        /// Represents operators :=.
        /// </summary>
        public const int AssignmentOperator = 5;

        /// <summary>
        /// Represents the operator |.
        /// </summary>
        public const int BitOr = 6;

        /// <summary>
        /// Represents the operator &.
        /// </summary>
        public const int BitAnd = 7;

        /// <summary>
        /// Represents the operator ~.
        /// </summary>
        public const int BitNot = 8;

        /// <summary>
        /// Represents the operator !.
        /// </summary>
        public const int Not = 9;
        /// <summary>
        /// Represents brand keyword If.
        /// </summary>
        public const int If = 10;

        /// <summary>
        /// Represents delimiter comma.
        /// </summary>
        public const int Comma = 11;

        /// <summary>
        /// Represents brand keyword Return.
        /// </summary>
        public const int Return = 12;

        /// <summary>
        /// Represents Atlas variable..
        /// </summary>
        public const int AtlasVariable = 13;

        /// <summary>
        /// Represents Atlas constant..
        /// </summary>
        public const int AtlasConstant = 14;

        /// <summary>
        /// Represents the operator ++.
        /// </summary>
        public const int Increment = 15;

        /// <summary>
        /// Represents the operator --.
        /// </summary>
        public const int Decrement = 16;

        /// <summary>
        /// Represents delimiter semicolon.
        /// </summary>
        public const int SemiColon = 17;

        /// <summary>
        /// Represents delimiter open parenthesis.
        /// </summary>
        public const int OpenParenthesis = 18;

        /// <summary>
        /// Represents delimiter close parenthesis.
        /// </summary>
        public const int CloseParenthesis = 19;

        /// <summary>
        /// Represents delimiter open curly brace.
        /// </summary>
        public const int OpenCurlyBrace = 20;

        /// <summary>
        /// Represents delimiter close curly brace.
        /// </summary>
        public const int CloseCurlyBrace = 21;

        /// <summary>
        /// Represents delimiter open square brace.
        /// </summary>
        public const int OpenSquareBrace = 22;

        /// <summary>
        /// Represents delimiter close square brace.
        /// </summary>
        public const int CloseSquareBrace = 23;

        /// <summary>
        /// Represents brand keyword Else.
        /// </summary>
        public const int Else = 24;

        /// <summary>
        /// Represents brand keyword LoopControl.
        /// </summary>
        public const int LoopControl = 25;

        /// <summary>
        /// Represents brand keyword For.
        /// </summary>
        public const int For = 26;

        /// <summary>
        /// Represents brand keyword While.
        /// </summary>
        public const int While = 27;

        /// <summary>
        /// Represents an identifier.
        /// </summary>
        public const int Identifier = 28;

        /// <summary>
        /// Represents the operator -.
        /// </summary>
        public const int Subtraction = 29;

        /// <summary>
        /// Represents the operator +.
        /// </summary>
        public const int Addition = 30;

        /// <summary>
        /// Represents the operator /.
        /// </summary>
        public const int Division = 31;

        /// <summary>
        /// Represents the operator %.
        /// </summary>
        public const int Modulus = 32;

        /// <summary>
        /// Represents the operator *.
        /// </summary>
        public const int Multiplication = 33;

        /// <summary>
        /// Represents the operator ^.
        /// </summary>
        public const int Power = 34;

        /// <summary>
        /// Represents a number.
        /// </summary>
        public const int Number = 35;

        /// <summary>
        /// Represents a boolean.
        /// </summary>
        public const int Boolean = 36;

        /// <summary>
        /// Represents primary string text.
        /// </summary>
        public const int PrimaryStringText = 37;

        /// <summary>
        /// Represents the primary string start delimiter.
        /// </summary>
        public const int PrimaryStringStartDelimiter = 38;

        /// <summary>
        /// Represents the primary string end delimiter.
        /// </summary>
        public const int PrimaryStringEndDelimiter = 39;

        /// <summary>
        /// Represents single line comment text.
        /// </summary>
        public const int SingleLineCommentText = 40;

        /// <summary>
        /// Represents the single line comment start delimiter.
        /// </summary>
        public const int SingleLineCommentStartDelimiter = 41;

        /// <summary>
        /// Represents the single line comment end delimiter.
        /// </summary>
        public const int SingleLineCommentEndDelimiter = 42;

        /// <summary>
        /// Represents multi-line comment text.
        /// </summary>
        public const int MultiLineCommentText = 43;

        /// <summary>
        /// Represents the multi-line comment start delimiter.
        /// </summary>
        public const int MultiLineCommentStartDelimiter = 44;

        /// <summary>
        /// Represents the multi-line comment end delimiter.
        /// </summary>
        public const int MultiLineCommentEndDelimiter = 45;

        /// <summary>
        /// Represents the multi-line comment line terminator.
        /// </summary>
        public const int MultiLineCommentLineTerminator = 46;

        // The names below are those the editor's services (context, indent, formatter, IntelliPrompt) use.
        // Each names the id of the token the lexer above makes.
        public const int Semicolon = SemiColon;
        public const int LeftParentheses = OpenParenthesis;
        public const int RightParentheses = CloseParenthesis;
        public const int LeftParenthesis = OpenParenthesis;
        public const int RightParenthesis = CloseParenthesis;
        public const int LeftCurlyBrace = OpenCurlyBrace;
        public const int RightCurlyBrace = CloseCurlyBrace;
        public const int LeftBrace = OpenCurlyBrace;
        public const int RightBrace = CloseCurlyBrace;
        public const int LeftSquareBracket = OpenSquareBrace;
        public const int RightSquareBracket = CloseSquareBrace;
        public const int Assignment = AssignmentOperator;
        public const int BitwiseAnd = BitAnd;
        public const int BitwiseOr = BitOr;
        public const int BitwiseNot = BitNot;
        public const int BooleanNot = Not;
        public const int Plus = Addition;
        public const int Minus = Subtraction;
        public const int Multiply = Multiplication;
        public const int Divide = Division;
        public const int Operator = Identifier;
        public const int Parameter = AtlasVariable;
        public const int Constant = AtlasConstant;

        /// <summary>
        /// The lexical states that tokens carry.
        /// </summary>
        public static class LexicalState {
            /// <summary>
            /// The state of FDL code (outside strings and comments).
            /// </summary>
            public const int FdlHighlighting = FdlLexicalStateId.Default;
        }

        // Special attribute that adds a custom description of a token ID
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
        /// Gets the minimum (inclusive) token ID that the provider contains.
        /// </summary>
        /// <value>The minimum (inclusive) token ID that the provider contains.</value>
        public override int MinId {
            get { return Whitespace; }
        }

        /// <summary>
        /// Gets the maximum (inclusive) token ID that the provider contains.
        /// </summary>
        /// <value>The maximum (inclusive) token ID that the provider contains.</value>
        public override int MaxId {
            get { return MultiLineCommentLineTerminator; }
        }

        /// <summary>
        /// Returns a value indicating if the specified ID is contained by the provider.
        /// </summary>
        /// <param name="id">An integer identifier that uniquely represents a token.</param>
        /// <returns><see langword="true"/> if the ID is contained by the provider; otherwise, <see langword="false"/>.</returns>
        public override bool ContainsId(int id) {
            return ((id >= this.MinId) && (id <= this.MaxId));
        }

        private static FieldInfo[] GetFields() {
            // Use a GetFields that does not go up the inheritance tree
            return typeof(FdlTokenId).GetFields(BindingFlags.Public | BindingFlags.Static);
        }

        /// <summary>
        /// Returns the description for the specified ID.
        /// </summary>
        /// <param name="id">An integer identifier that uniquely represents a token.</param>
        /// <returns>The description for the specified ID or <see langword="null"/> if the specified ID is not supported.</returns>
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
        /// Gets the key representation of the ID.
        /// </summary>
        /// <param name="id">An integer identifier that uniquely represents a token.</param>
        /// <returns>The key representation of the ID.</returns>
        public override string GetKey(int id) {
            foreach (var field in GetFields()) {
                if (id.Equals(field.GetValue(null))) {
                    return field.Name;
                }
            }
            return null;
        }

        /// <summary>
        /// Gets the flag that determines if the specified identifier represents a brand constant.
        /// </summary>
        /// <param name="id">The token ID value.</param>
        /// <returns><see langword="true"/> if the identifier represents a brand constant; otherwise, <see langword="false"/>.</returns>
        public static bool IsAtlasConstantClassificationType(int id) {
            return (id == AtlasConstant);
        }

        /// <summary>
        /// Gets the flag that determines if the specified identifier represents a brand variable.
        /// </summary>
        /// <param name="id">The token ID value.</param>
        /// <returns><see langword="true"/> if the identifier represents a brand variable; otherwise, <see langword="false"/>.</returns>
        public static bool IsAtlasVariableClassificationType(int id) {
            return (id == AtlasVariable);
        }

        /// <summary>
        /// Gets the flag that determines if the specified identifier represents a comment token.
        /// </summary>
        /// <param name="id">The token ID value.</param>
        /// <returns><see langword="true"/> if the identifier represents a comment token; otherwise, <see langword="false"/>.</returns>
        public static bool IsCommentClassificationType(int id) {
            return ((id == SingleLineCommentText) || 
                ((id >= SingleLineCommentStartDelimiter) && (id <= MultiLineCommentText)) || 
                ((id >= MultiLineCommentStartDelimiter) && (id <= MultiLineCommentLineTerminator)));
        }

        /// <summary>
        /// Gets the flag that determines if the specified identifier represents a delimiter token.
        /// </summary>
        /// <param name="id">The token ID value.</param>
        /// <returns><see langword="true"/> if the identifier represents a delimiter token; otherwise, <see langword="false"/>.</returns>
        public static bool IsDelimiterClassificationType(int id) {
            return (id == Comma) || ((id >= SemiColon) && (id <= CloseSquareBrace));
        }

        /// <summary>
        /// Gets the flag that determines if the specified identifier represents an identifier token.
        /// </summary>
        /// <param name="id">The token ID value.</param>
        /// <returns><see langword="true"/> if the identifier represents an identifier token; otherwise, <see langword="false"/>.</returns>
        public static bool IsIdentifierClassificationType(int id) {
            return (id == Identifier);
        }

        /// <summary>
        /// Gets the flag that determines if the specified identifier represents a keyword token.
        /// </summary>
        /// <param name="id">The token ID value.</param>
        /// <returns><see langword="true"/> if the identifier represents a keyword token; otherwise, <see langword="false"/>.</returns>
        public static bool IsKeywordClassificationType(int id) {
            return (id == If) || (id == Return) || ((id >= Else) && (id <= While)) || (id == Boolean);
        }

        /// <summary>
        /// Gets the flag that determines if the specified identifier represents a number token.
        /// </summary>
        /// <param name="id">The token ID value.</param>
        /// <returns><see langword="true"/> if the identifier represents a number token; otherwise, <see langword="false"/>.</returns>
        public static bool IsNumberClassificationType(int id) {
            return (id == Number);
        }

        /// <summary>
        /// Gets the flag that determines if the specified identifier represents an operator token.
        /// </summary>
        /// <param name="id">The token ID value.</param>
        /// <returns><see langword="true"/> if the identifier represents an operator token; otherwise, <see langword="false"/>.</returns>
        public static bool IsOperatorClassificationType(int id) {
            return ((id >= BitShiftAssignment) && (id <= Not)) || ((id >= Increment) && (id <= Decrement)) || ((id >= Subtraction) && (id <= Power));
        }

        /// <summary>
        /// Gets the flag that determines if the specified identifier represents a string token.
        /// </summary>
        /// <param name="id">The token ID value.</param>
        /// <returns><see langword="true"/> if the identifier represents a string token; otherwise, <see langword="false"/>.</returns>
        public static bool IsStringClassificationType(int id) {
            return (id == PrimaryStringText);
        }
    }
}
