namespace ZenteRix.Plugins.FunctionEditor.Languages.FDL.Language
{
	using ActiproSoftware.Text.Lexing.Implementation;
	using System.CodeDom.Compiler;
	
	/// <summary>
	/// Represents a dynamic lexer that can recognize and preprocess tokens in Fdl source code.
	/// </summary>
	[GeneratedCode("LanguageDesigner", "17.1.651.0")]
	public class FdlLexer : DynamicLexer
	{

		#region Constructors

		/// <summary>
		/// Initializes a new instance of the FdlLexer class.
		/// </summary>
		/// <param name="classificationTypeProvider">The <see cref="IFdlClassificationTypeProvider"/> instance for providing <see cref="IClassificationType"/> instances.</param>
		public FdlLexer(IFdlClassificationTypeProvider classificationTypeProvider) :
			base()
		{
			if (classificationTypeProvider == null)
				throw new System.ArgumentNullException("classificationTypeProvider");

			// Configure lexical states
			DynamicLexicalState lexicalState;
			DynamicLexicalPatternGroup lexicalPatternGroup;
			DynamicLexicalScope lexicalScope;
			var lexicalStates = LexicalStates;
			(DefaultLexicalState as LexicalStateBase).Id = 1;
			lexicalStates.Add(new DynamicLexicalState(2, "PrimaryString"));
			lexicalStates.Add(new DynamicLexicalState(3, "SingleLineComment"));
			lexicalStates.Add(new DynamicLexicalState(4, "MultiLineComment"));
			
			// Configure state - Default (1)
			lexicalState = lexicalStates["Default"];
			lexicalState.ChildLexicalStates.Add(lexicalStates["PrimaryString"]);
			lexicalState.ChildLexicalStates.Add(lexicalStates["SingleLineComment"]);
			lexicalState.ChildLexicalStates.Add(lexicalStates["MultiLineComment"]);

			// Configure pattern group - Whitespace (1)
			lexicalPatternGroup = new DynamicLexicalPatternGroup(DynamicLexicalPatternType.Regex, "Whitespace", null);
			lexicalPatternGroup.TokenId = 1;
			lexicalPatternGroup.Patterns.Add(new DynamicLexicalPattern(@"{LineTerminatorWhitespace}+"));
			lexicalState.LexicalPatternGroups.Add(lexicalPatternGroup);

			// Configure pattern group - BitShiftAssignment (2)
			lexicalPatternGroup = new DynamicLexicalPatternGroup(DynamicLexicalPatternType.Explicit, "BitShiftAssignment", classificationTypeProvider.Operator);
			lexicalPatternGroup.TokenId = 2;
			lexicalPatternGroup.Patterns.Add(new DynamicLexicalPattern(@"<<="));
			lexicalPatternGroup.Patterns.Add(new DynamicLexicalPattern(@">>="));
			lexicalState.LexicalPatternGroups.Add(lexicalPatternGroup);

			// Configure pattern group - Bitshift (3)
			lexicalPatternGroup = new DynamicLexicalPatternGroup(DynamicLexicalPatternType.Explicit, "Bitshift", classificationTypeProvider.Operator);
			lexicalPatternGroup.TokenId = 3;
			lexicalPatternGroup.Patterns.Add(new DynamicLexicalPattern(@"<<"));
			lexicalPatternGroup.Patterns.Add(new DynamicLexicalPattern(@">>"));
			lexicalState.LexicalPatternGroups.Add(lexicalPatternGroup);

			// Configure pattern group - LogicalOperator (4)
			lexicalPatternGroup = new DynamicLexicalPatternGroup(DynamicLexicalPatternType.Explicit, "LogicalOperator", classificationTypeProvider.Operator);
			lexicalPatternGroup.TokenId = 4;
			lexicalPatternGroup.Patterns.Add(new DynamicLexicalPattern(@"!="));
			lexicalPatternGroup.Patterns.Add(new DynamicLexicalPattern(@"&&"));
			lexicalPatternGroup.Patterns.Add(new DynamicLexicalPattern(@"<="));
			lexicalPatternGroup.Patterns.Add(new DynamicLexicalPattern(@"<>"));
			lexicalPatternGroup.Patterns.Add(new DynamicLexicalPattern(@"<"));
			lexicalPatternGroup.Patterns.Add(new DynamicLexicalPattern(@"=="));
			lexicalPatternGroup.Patterns.Add(new DynamicLexicalPattern(@">="));
			lexicalPatternGroup.Patterns.Add(new DynamicLexicalPattern(@">"));
			lexicalPatternGroup.Patterns.Add(new DynamicLexicalPattern(@"||"));
			lexicalState.LexicalPatternGroups.Add(lexicalPatternGroup);

			// Configure pattern group - AssignmentOperator (5)
			lexicalPatternGroup = new DynamicLexicalPatternGroup(DynamicLexicalPatternType.Explicit, "AssignmentOperator", classificationTypeProvider.Operator);
			lexicalPatternGroup.TokenId = 5;
			lexicalPatternGroup.Patterns.Add(new DynamicLexicalPattern(@"%="));
			lexicalPatternGroup.Patterns.Add(new DynamicLexicalPattern(@"&="));
			lexicalPatternGroup.Patterns.Add(new DynamicLexicalPattern(@"|="));
			lexicalPatternGroup.Patterns.Add(new DynamicLexicalPattern(@"*="));
			lexicalPatternGroup.Patterns.Add(new DynamicLexicalPattern(@"+="));
			lexicalPatternGroup.Patterns.Add(new DynamicLexicalPattern(@"-="));
			lexicalPatternGroup.Patterns.Add(new DynamicLexicalPattern(@"/="));
			lexicalPatternGroup.Patterns.Add(new DynamicLexicalPattern(@"^="));
			lexicalPatternGroup.Patterns.Add(new DynamicLexicalPattern(@"="));
			lexicalState.LexicalPatternGroups.Add(lexicalPatternGroup);

			// Configure pattern group - BitOr (6)
			lexicalPatternGroup = new DynamicLexicalPatternGroup(DynamicLexicalPatternType.Explicit, "BitOr", classificationTypeProvider.Operator);
			lexicalPatternGroup.TokenId = 6;
			lexicalPatternGroup.Patterns.Add(new DynamicLexicalPattern(@"|"));
			lexicalState.LexicalPatternGroups.Add(lexicalPatternGroup);

			// Configure pattern group - BitAnd (7)
			lexicalPatternGroup = new DynamicLexicalPatternGroup(DynamicLexicalPatternType.Explicit, "BitAnd", classificationTypeProvider.Operator);
			lexicalPatternGroup.TokenId = 7;
			lexicalPatternGroup.Patterns.Add(new DynamicLexicalPattern(@"&"));
			lexicalState.LexicalPatternGroups.Add(lexicalPatternGroup);

			// Configure pattern group - BitNot (8)
			lexicalPatternGroup = new DynamicLexicalPatternGroup(DynamicLexicalPatternType.Explicit, "BitNot", classificationTypeProvider.Operator);
			lexicalPatternGroup.TokenId = 8;
			lexicalPatternGroup.Patterns.Add(new DynamicLexicalPattern(@"~"));
			lexicalState.LexicalPatternGroups.Add(lexicalPatternGroup);

			// Configure pattern group - Not (9)
			lexicalPatternGroup = new DynamicLexicalPatternGroup(DynamicLexicalPatternType.Explicit, "Not", classificationTypeProvider.Operator);
			lexicalPatternGroup.TokenId = 9;
			lexicalPatternGroup.Patterns.Add(new DynamicLexicalPattern(@"!"));
			lexicalState.LexicalPatternGroups.Add(lexicalPatternGroup);

			// Configure pattern group - If (10)
			lexicalPatternGroup = new DynamicLexicalPatternGroup(DynamicLexicalPatternType.Explicit, "If", classificationTypeProvider.Keyword);
			lexicalPatternGroup.TokenId = 10;
			lexicalPatternGroup.Patterns.Add(new DynamicLexicalPattern(@"if"));
			lexicalState.LexicalPatternGroups.Add(lexicalPatternGroup);

			// Configure pattern group - Comma (11)
			lexicalPatternGroup = new DynamicLexicalPatternGroup(DynamicLexicalPatternType.Explicit, "Comma", classificationTypeProvider.Delimiter);
			lexicalPatternGroup.TokenId = 11;
			lexicalPatternGroup.Patterns.Add(new DynamicLexicalPattern(@","));
			lexicalState.LexicalPatternGroups.Add(lexicalPatternGroup);

			// Configure pattern group - Return (12)
			lexicalPatternGroup = new DynamicLexicalPatternGroup(DynamicLexicalPatternType.Explicit, "Return", classificationTypeProvider.Keyword);
			lexicalPatternGroup.TokenId = 12;
			lexicalPatternGroup.Patterns.Add(new DynamicLexicalPattern(@"return"));
			lexicalState.LexicalPatternGroups.Add(lexicalPatternGroup);

			// Configure pattern group - AtlasVariable (13)
			lexicalPatternGroup = new DynamicLexicalPatternGroup(DynamicLexicalPatternType.Regex, "AtlasVariable", classificationTypeProvider.AtlasVariable);
			lexicalPatternGroup.TokenId = 13;
			lexicalPatternGroup.Patterns.Add(new DynamicLexicalPattern(@"\$([_:]| {Alpha}|{Word})*"));
			lexicalState.LexicalPatternGroups.Add(lexicalPatternGroup);

			// Configure pattern group - AtlasConstant (14)
			lexicalPatternGroup = new DynamicLexicalPatternGroup(DynamicLexicalPatternType.Regex, "AtlasConstant", classificationTypeProvider.AtlasConstant);
			lexicalPatternGroup.TokenId = 14;
			lexicalPatternGroup.Patterns.Add(new DynamicLexicalPattern(@"#([_:]| {Alpha}|{Word})*"));
			lexicalState.LexicalPatternGroups.Add(lexicalPatternGroup);

			// Configure pattern group - Increment (15)
			lexicalPatternGroup = new DynamicLexicalPatternGroup(DynamicLexicalPatternType.Explicit, "Increment", classificationTypeProvider.Operator);
			lexicalPatternGroup.TokenId = 15;
			lexicalPatternGroup.Patterns.Add(new DynamicLexicalPattern(@"++"));
			lexicalState.LexicalPatternGroups.Add(lexicalPatternGroup);

			// Configure pattern group - Decrement (16)
			lexicalPatternGroup = new DynamicLexicalPatternGroup(DynamicLexicalPatternType.Explicit, "Decrement", classificationTypeProvider.Operator);
			lexicalPatternGroup.TokenId = 16;
			lexicalPatternGroup.Patterns.Add(new DynamicLexicalPattern(@"--"));
			lexicalState.LexicalPatternGroups.Add(lexicalPatternGroup);

			// Configure pattern group - SemiColon (17)
			lexicalPatternGroup = new DynamicLexicalPatternGroup(DynamicLexicalPatternType.Explicit, "SemiColon", classificationTypeProvider.Delimiter);
			lexicalPatternGroup.TokenId = 17;
			lexicalPatternGroup.Patterns.Add(new DynamicLexicalPattern(@";"));
			lexicalState.LexicalPatternGroups.Add(lexicalPatternGroup);

			// Configure pattern group - OpenParenthesis (18)
			lexicalPatternGroup = new DynamicLexicalPatternGroup(DynamicLexicalPatternType.Explicit, "OpenParenthesis", classificationTypeProvider.Delimiter);
			lexicalPatternGroup.TokenId = 18;
			lexicalPatternGroup.Patterns.Add(new DynamicLexicalPattern(@"("));
			lexicalState.LexicalPatternGroups.Add(lexicalPatternGroup);

			// Configure pattern group - CloseParenthesis (19)
			lexicalPatternGroup = new DynamicLexicalPatternGroup(DynamicLexicalPatternType.Explicit, "CloseParenthesis", classificationTypeProvider.Delimiter);
			lexicalPatternGroup.TokenId = 19;
			lexicalPatternGroup.Patterns.Add(new DynamicLexicalPattern(@")"));
			lexicalState.LexicalPatternGroups.Add(lexicalPatternGroup);

			// Configure pattern group - OpenCurlyBrace (20)
			lexicalPatternGroup = new DynamicLexicalPatternGroup(DynamicLexicalPatternType.Explicit, "OpenCurlyBrace", classificationTypeProvider.Delimiter);
			lexicalPatternGroup.TokenId = 20;
			lexicalPatternGroup.Patterns.Add(new DynamicLexicalPattern(@"{"));
			lexicalState.LexicalPatternGroups.Add(lexicalPatternGroup);

			// Configure pattern group - CloseCurlyBrace (21)
			lexicalPatternGroup = new DynamicLexicalPatternGroup(DynamicLexicalPatternType.Explicit, "CloseCurlyBrace", classificationTypeProvider.Delimiter);
			lexicalPatternGroup.TokenId = 21;
			lexicalPatternGroup.Patterns.Add(new DynamicLexicalPattern(@"}"));
			lexicalState.LexicalPatternGroups.Add(lexicalPatternGroup);

			// Configure pattern group - OpenSquareBrace (22)
			lexicalPatternGroup = new DynamicLexicalPatternGroup(DynamicLexicalPatternType.Explicit, "OpenSquareBrace", classificationTypeProvider.Delimiter);
			lexicalPatternGroup.TokenId = 22;
			lexicalPatternGroup.Patterns.Add(new DynamicLexicalPattern(@"["));
			lexicalState.LexicalPatternGroups.Add(lexicalPatternGroup);

			// Configure pattern group - CloseSquareBrace (23)
			lexicalPatternGroup = new DynamicLexicalPatternGroup(DynamicLexicalPatternType.Explicit, "CloseSquareBrace", classificationTypeProvider.Delimiter);
			lexicalPatternGroup.TokenId = 23;
			lexicalPatternGroup.Patterns.Add(new DynamicLexicalPattern(@"]"));
			lexicalState.LexicalPatternGroups.Add(lexicalPatternGroup);

			// Configure pattern group - Else (24)
			lexicalPatternGroup = new DynamicLexicalPatternGroup(DynamicLexicalPatternType.Explicit, "Else", classificationTypeProvider.Keyword);
			lexicalPatternGroup.TokenId = 24;
			lexicalPatternGroup.Patterns.Add(new DynamicLexicalPattern(@"else"));
			lexicalState.LexicalPatternGroups.Add(lexicalPatternGroup);

			// Configure pattern group - LoopControl (25)
			lexicalPatternGroup = new DynamicLexicalPatternGroup(DynamicLexicalPatternType.Explicit, "LoopControl", classificationTypeProvider.Keyword);
			lexicalPatternGroup.TokenId = 25;
			lexicalPatternGroup.CaseSensitivity = ActiproSoftware.Text.CaseSensitivity.Sensitive;
			lexicalPatternGroup.LookAheadPattern = @"{NonWord}|\z";
			lexicalPatternGroup.Patterns.Add(new DynamicLexicalPattern(@"break"));
			lexicalPatternGroup.Patterns.Add(new DynamicLexicalPattern(@"continue"));
			lexicalState.LexicalPatternGroups.Add(lexicalPatternGroup);

			// Configure pattern group - For (26)
			lexicalPatternGroup = new DynamicLexicalPatternGroup(DynamicLexicalPatternType.Explicit, "For", classificationTypeProvider.Keyword);
			lexicalPatternGroup.TokenId = 26;
			lexicalPatternGroup.Patterns.Add(new DynamicLexicalPattern(@"for"));
			lexicalState.LexicalPatternGroups.Add(lexicalPatternGroup);

			// Configure pattern group - While (27)
			lexicalPatternGroup = new DynamicLexicalPatternGroup(DynamicLexicalPatternType.Explicit, "While", classificationTypeProvider.Keyword);
			lexicalPatternGroup.TokenId = 27;
			lexicalPatternGroup.Patterns.Add(new DynamicLexicalPattern(@"while"));
			lexicalState.LexicalPatternGroups.Add(lexicalPatternGroup);

			// Configure pattern group - Identifier (28)
			lexicalPatternGroup = new DynamicLexicalPatternGroup(DynamicLexicalPatternType.Regex, "Identifier", classificationTypeProvider.Identifier);
			lexicalPatternGroup.TokenId = 28;
			lexicalPatternGroup.Patterns.Add(new DynamicLexicalPattern(@"(_ | {Alpha})({Word})*"));
			lexicalState.LexicalPatternGroups.Add(lexicalPatternGroup);
			var identifierPatternGroup = lexicalPatternGroup;

			// Configure pattern group - Subtraction (29)
			lexicalPatternGroup = new DynamicLexicalPatternGroup(DynamicLexicalPatternType.Explicit, "Subtraction", classificationTypeProvider.Operator);
			lexicalPatternGroup.TokenId = 29;
			lexicalPatternGroup.Patterns.Add(new DynamicLexicalPattern(@"-"));
			lexicalState.LexicalPatternGroups.Add(lexicalPatternGroup);

			// Configure pattern group - Addition (30)
			lexicalPatternGroup = new DynamicLexicalPatternGroup(DynamicLexicalPatternType.Explicit, "Addition", classificationTypeProvider.Operator);
			lexicalPatternGroup.TokenId = 30;
			lexicalPatternGroup.Patterns.Add(new DynamicLexicalPattern(@"+"));
			lexicalState.LexicalPatternGroups.Add(lexicalPatternGroup);

			// Configure pattern group - Division (31)
			lexicalPatternGroup = new DynamicLexicalPatternGroup(DynamicLexicalPatternType.Explicit, "Division", classificationTypeProvider.Operator);
			lexicalPatternGroup.TokenId = 31;
			lexicalPatternGroup.Patterns.Add(new DynamicLexicalPattern(@"/"));
			lexicalState.LexicalPatternGroups.Add(lexicalPatternGroup);

			// Configure pattern group - Modulus (32)
			lexicalPatternGroup = new DynamicLexicalPatternGroup(DynamicLexicalPatternType.Explicit, "Modulus", classificationTypeProvider.Operator);
			lexicalPatternGroup.TokenId = 32;
			lexicalPatternGroup.Patterns.Add(new DynamicLexicalPattern(@"%"));
			lexicalState.LexicalPatternGroups.Add(lexicalPatternGroup);

			// Configure pattern group - Multiplication (33)
			lexicalPatternGroup = new DynamicLexicalPatternGroup(DynamicLexicalPatternType.Explicit, "Multiplication", classificationTypeProvider.Operator);
			lexicalPatternGroup.TokenId = 33;
			lexicalPatternGroup.Patterns.Add(new DynamicLexicalPattern(@"*"));
			lexicalState.LexicalPatternGroups.Add(lexicalPatternGroup);

			// Configure pattern group - Power (34)
			lexicalPatternGroup = new DynamicLexicalPatternGroup(DynamicLexicalPatternType.Explicit, "Power", classificationTypeProvider.Operator);
			lexicalPatternGroup.TokenId = 34;
			lexicalPatternGroup.Patterns.Add(new DynamicLexicalPattern(@"^"));
			lexicalState.LexicalPatternGroups.Add(lexicalPatternGroup);

			// Configure pattern group - Number (35)
			lexicalPatternGroup = new DynamicLexicalPatternGroup(DynamicLexicalPatternType.Regex, "Number", classificationTypeProvider.Number);
			lexicalPatternGroup.TokenId = 35;
			lexicalPatternGroup.LookAheadPattern = @"{NonWord}|\z";
			lexicalPatternGroup.Patterns.Add(new DynamicLexicalPattern(@"{Digit}* \. {Digit}+[mMlLdDfF]?"));
			lexicalState.LexicalPatternGroups.Add(lexicalPatternGroup);
			
			// Configure pattern group - Number (35)
			lexicalPatternGroup = new DynamicLexicalPatternGroup(DynamicLexicalPatternType.Regex, "Number", classificationTypeProvider.Number);
			lexicalPatternGroup.TokenId = 35;
			lexicalPatternGroup.LookAheadPattern = @"{NonWord}|\z";
			lexicalPatternGroup.Patterns.Add(new DynamicLexicalPattern(@"{Digit}+[mMlLdDfF]?"));
			lexicalState.LexicalPatternGroups.Add(lexicalPatternGroup);

			// Configure pattern group - Boolean (36)
			lexicalPatternGroup = new DynamicLexicalPatternGroup(DynamicLexicalPatternType.Explicit, "Boolean", classificationTypeProvider.Keyword);
			lexicalPatternGroup.TokenId = 36;
			lexicalPatternGroup.LookAheadPattern = @"{NonWord}|\z";
			lexicalPatternGroup.Patterns.Add(new DynamicLexicalPattern(@"true"));
			lexicalPatternGroup.Patterns.Add(new DynamicLexicalPattern(@"false"));
			lexicalState.LexicalPatternGroups.Insert(lexicalState.LexicalPatternGroups.IndexOf(identifierPatternGroup), lexicalPatternGroup);
			
			// Configure state - PrimaryString (2)
			lexicalState = lexicalStates["PrimaryString"];
			lexicalState.DefaultClassificationType = classificationTypeProvider.String;
			(lexicalState as LexicalStateBase).DefaultTokenId = 37;
			(lexicalState as LexicalStateBase).DefaultTokenKey = "PrimaryStringText";
			lexicalScope = new DynamicLexicalScope();
			lexicalState.LexicalScopes.Add(lexicalScope);
			
			// Configure pattern group - PrimaryStringStartDelimiter (38)
			lexicalPatternGroup = new DynamicLexicalPatternGroup(DynamicLexicalPatternType.Explicit, "PrimaryStringStartDelimiter", null);
			lexicalPatternGroup.TokenId = 38;
			lexicalPatternGroup.Patterns.Add(new DynamicLexicalPattern(@""""));
			lexicalScope.StartLexicalPatternGroup = lexicalPatternGroup;

			// Configure pattern group - PrimaryStringEndDelimiter (39)
			lexicalPatternGroup = new DynamicLexicalPatternGroup(DynamicLexicalPatternType.Regex, "PrimaryStringEndDelimiter", null);
			lexicalPatternGroup.TokenId = 39;
			lexicalPatternGroup.LookBehindPattern = @"[^\\]";
			lexicalPatternGroup.Patterns.Add(new DynamicLexicalPattern(@"\"""));
			lexicalScope.EndLexicalPatternGroup = lexicalPatternGroup;

			// Configure pattern group - PrimaryStringText (37)
			lexicalPatternGroup = new DynamicLexicalPatternGroup(DynamicLexicalPatternType.Regex, "PrimaryStringText", null);
			lexicalPatternGroup.TokenId = 37;
			lexicalPatternGroup.Patterns.Add(new DynamicLexicalPattern(@"(\\\""|[^\""\n])+"));
			lexicalState.LexicalPatternGroups.Add(lexicalPatternGroup);
			
			// Configure state - SingleLineComment (3)
			lexicalState = lexicalStates["SingleLineComment"];
			lexicalState.DefaultClassificationType = classificationTypeProvider.Comment;
			(lexicalState as LexicalStateBase).DefaultTokenId = 40;
			(lexicalState as LexicalStateBase).DefaultTokenKey = "SingleLineCommentText";
			lexicalScope = new DynamicLexicalScope();
			lexicalState.LexicalScopes.Add(lexicalScope);
			
			// Configure pattern group - SingleLineCommentStartDelimiter (41)
			lexicalPatternGroup = new DynamicLexicalPatternGroup(DynamicLexicalPatternType.Explicit, "SingleLineCommentStartDelimiter", null);
			lexicalPatternGroup.TokenId = 41;
			lexicalPatternGroup.Patterns.Add(new DynamicLexicalPattern(@"//"));
			lexicalScope.StartLexicalPatternGroup = lexicalPatternGroup;

			// Configure pattern group - SingleLineCommentEndDelimiter (42)
			lexicalPatternGroup = new DynamicLexicalPatternGroup(DynamicLexicalPatternType.Regex, "SingleLineCommentEndDelimiter", classificationTypeProvider.Comment);
			lexicalPatternGroup.TokenId = 42;
			lexicalPatternGroup.Patterns.Add(new DynamicLexicalPattern(@"\n"));
			lexicalScope.EndLexicalPatternGroup = lexicalPatternGroup;

			// Configure pattern group - SingleLineCommentText (40)
			lexicalPatternGroup = new DynamicLexicalPatternGroup(DynamicLexicalPatternType.Regex, "SingleLineCommentText", classificationTypeProvider.Comment);
			lexicalPatternGroup.TokenId = 40;
			lexicalPatternGroup.Patterns.Add(new DynamicLexicalPattern(@"[^\n]+"));
			lexicalState.LexicalPatternGroups.Add(lexicalPatternGroup);
			
			// Configure state - MultiLineComment (4)
			lexicalState = lexicalStates["MultiLineComment"];
			lexicalState.DefaultClassificationType = classificationTypeProvider.Comment;
			(lexicalState as LexicalStateBase).DefaultTokenId = 43;
			(lexicalState as LexicalStateBase).DefaultTokenKey = "MultiLineCommentText";
			lexicalScope = new DynamicLexicalScope();
			lexicalState.LexicalScopes.Add(lexicalScope);
			
			// Configure pattern group - MultiLineCommentStartDelimiter (44)
			lexicalPatternGroup = new DynamicLexicalPatternGroup(DynamicLexicalPatternType.Explicit, "MultiLineCommentStartDelimiter", null);
			lexicalPatternGroup.TokenId = 44;
			lexicalPatternGroup.Patterns.Add(new DynamicLexicalPattern(@"/*"));
			lexicalScope.StartLexicalPatternGroup = lexicalPatternGroup;

			// Configure pattern group - MultiLineCommentEndDelimiter (45)
			lexicalPatternGroup = new DynamicLexicalPatternGroup(DynamicLexicalPatternType.Explicit, "MultiLineCommentEndDelimiter", classificationTypeProvider.Comment);
			lexicalPatternGroup.TokenId = 45;
			lexicalPatternGroup.Patterns.Add(new DynamicLexicalPattern(@"*/"));
			lexicalScope.EndLexicalPatternGroup = lexicalPatternGroup;

			// Configure pattern group - MultiLineCommentLineTerminator (46)
			lexicalPatternGroup = new DynamicLexicalPatternGroup(DynamicLexicalPatternType.Regex, "MultiLineCommentLineTerminator", classificationTypeProvider.Comment);
			lexicalPatternGroup.TokenId = 46;
			lexicalPatternGroup.Patterns.Add(new DynamicLexicalPattern(@"\n"));
			lexicalState.LexicalPatternGroups.Add(lexicalPatternGroup);

			// Configure pattern group - MultiLineCommentText (43)
			lexicalPatternGroup = new DynamicLexicalPatternGroup(DynamicLexicalPatternType.Regex, "MultiLineCommentText", classificationTypeProvider.Comment);
			lexicalPatternGroup.TokenId = 43;
			lexicalPatternGroup.Patterns.Add(new DynamicLexicalPattern(@"[^\*\n]+"));
			lexicalState.LexicalPatternGroups.Add(lexicalPatternGroup);
			
		}

		#endregion
	}
}
