namespace ZenteRix.Plugins.FunctionEditor.Languages.FDL.Language
{
    using System.CodeDom.Compiler;
    using System.Collections.Generic;
    using ActiproSoftware.Windows.Controls.SyntaxEditor.Highlighting;
    using ActiproSoftware.Windows.Controls.SyntaxEditor.Highlighting.Implementation;
    using ZenteRix.Plugins.FunctionEditor.Languages.FDL.Language;
    using ActiproSoftware.Text.Implementation;
    using ActiproSoftware.Text;

    /// <summary>
    /// Implementes a classification type provider for the FDL language.
    /// </summary>
    [GeneratedCode("LanguageDesigner", "17.1.651.0")]
    public class FdlClassificationTypeProvider : IFdlClassificationTypeProvider
    {
        #region Private Fields
        private readonly IHighlightingStyleRegistry registryValue;
        private IClassificationType atlasConstantValue;
        private IClassificationType atlasVariableValue;
        private IClassificationType commentValue;
        private IClassificationType delimiterValue;
        private IClassificationType identifierValue;
        private IClassificationType keywordValue;
        private IClassificationType numberValue;
        private IClassificationType operatorValue;
        private IClassificationType stringValue;
        #endregion
        #region Constructors

        /// <summary>
        /// Initializes a new <see cref="FdlClassificationTypeProvider"/> instance.
        /// </summary>
        public FdlClassificationTypeProvider() : this(null)
        {
        }

        /// <summary>
        /// Initializes a new <see cref="FdlClassificationTypeProvider"/> instance.
        /// </summary>
        /// <param name="targetRegistry">A <see cref="IHighlightingStyleRegistry"/> with which classification types will be registered.  If <c>null</c>, uses the <see cref="AmbientHighlightingStyleRegistry.Instance"/>.</param>
        public FdlClassificationTypeProvider(IHighlightingStyleRegistry targetRegistry)
        {
            if (targetRegistry != null)
                this.registryValue = targetRegistry;
            else
                this.registryValue = AmbientHighlightingStyleRegistry.Instance;
        }
        #endregion

        #region Public Properties
        /// <see cref="IFdlClassificationTypeProvider.AtlasConstant"/>
        public IClassificationType AtlasConstant
        {
            get
            {
                if (this.atlasConstantValue == null)
                {
                    string typeKey = "AtlasConstant";
                    this.atlasConstantValue = this.registryValue.GetClassificationType(typeKey);
                    if (this.atlasConstantValue == null)
                    {
                        this.atlasConstantValue = new ClassificationType(typeKey, "AtlasConstant");
                        this.registryValue.Register(this.atlasConstantValue, new HighlightingStyle(new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromArgb(((System.Byte)(255)), ((System.Byte)(218)), ((System.Byte)(134)), ((System.Byte)(0)))), null, default(System.Nullable<System.Boolean>), default(System.Nullable<System.Boolean>)));
                    }
                }
                return this.atlasConstantValue;
            }
        }

        /// <see cref="IFdlClassificationTypeProvider.AtlasVariable"/>
        public IClassificationType AtlasVariable
        {
            get
            {
                if (this.atlasVariableValue == null)
                {
                    string typeKey = "AtlasVariable";
                    this.atlasVariableValue = this.registryValue.GetClassificationType(typeKey);
                    if (this.atlasVariableValue == null)
                    {
                        this.atlasVariableValue = new ClassificationType(typeKey, "AtlasVariable");
                        this.registryValue.Register(this.atlasVariableValue, new HighlightingStyle(new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromArgb(((System.Byte)(255)), ((System.Byte)(218)), ((System.Byte)(134)), ((System.Byte)(0)))), null, default(System.Nullable<System.Boolean>), default(System.Nullable<System.Boolean>)));
                    }
                }
                return this.atlasVariableValue;
            }
        }

        /// <see cref="IFdlClassificationTypeProvider.Comment"/>
        public IClassificationType Comment
        {
            get
            {
                if (this.commentValue == null)
                {
                    string typeKey = "Comment";
                    this.commentValue = this.registryValue.GetClassificationType(typeKey);
                    if (this.commentValue == null)
                    {
                        this.commentValue = new ClassificationType(typeKey, "Comment");
                        this.registryValue.Register(this.commentValue, new HighlightingStyle(new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromArgb(((System.Byte)(255)), ((System.Byte)(0)), ((System.Byte)(128)), ((System.Byte)(0)))), null, default(System.Nullable<System.Boolean>), default(System.Nullable<System.Boolean>)));
                    }
                }
                return this.commentValue;
            }
        }

        /// <see cref="IFdlClassificationTypeProvider.Delimiter"/>
        public IClassificationType Delimiter
        {
            get
            {
                if (this.delimiterValue == null)
                {
                    string typeKey = "Delimiter";
                    this.delimiterValue = this.registryValue.GetClassificationType(typeKey);
                    if (this.delimiterValue == null)
                    {
                        this.delimiterValue = new ClassificationType(typeKey, "Delimiter");
                        this.registryValue.Register(this.delimiterValue, new HighlightingStyle());
                    }
                }
                return this.delimiterValue;
            }
        }

        /// <see cref="IFdlClassificationTypeProvider.Identifier"/>
        public IClassificationType Identifier
        {
            get
            {
                if (this.identifierValue == null)
                {
                    string typeKey = "Identifier";
                    this.identifierValue = this.registryValue.GetClassificationType(typeKey);
                    if (this.identifierValue == null)
                    {
                        this.identifierValue = new ClassificationType(typeKey, "Identifier");
                        this.registryValue.Register(this.identifierValue, new HighlightingStyle());
                    }
                }
                return this.identifierValue;
            }
        }

        /// <see cref="IFdlClassificationTypeProvider.Keyword"/>
        public IClassificationType Keyword
        {
            get
            {
                if (this.keywordValue == null)
                {
                    string typeKey = "Keyword";
                    this.keywordValue = this.registryValue.GetClassificationType(typeKey);
                    if (this.keywordValue == null)
                    {
                        this.keywordValue = new ClassificationType(typeKey, "Keyword");
                        this.registryValue.Register(this.keywordValue, new HighlightingStyle(new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromArgb(((System.Byte)(255)), ((System.Byte)(0)), ((System.Byte)(0)), ((System.Byte)(255)))), null, default(System.Nullable<System.Boolean>), default(System.Nullable<System.Boolean>)));
                    }
                }
                return this.keywordValue;
            }
        }

        /// <see cref="IFdlClassificationTypeProvider.Number"/>
        public IClassificationType Number
        {
            get
            {
                if (this.numberValue == null)
                {
                    string typeKey = "Number";
                    this.numberValue = this.registryValue.GetClassificationType(typeKey);
                    if (this.numberValue == null)
                    {
                        this.numberValue = new ClassificationType(typeKey, "Number");
                        this.registryValue.Register(this.numberValue, new HighlightingStyle());
                    }
                }
                return this.numberValue;
            }
        }

        /// <see cref="IFdlClassificationTypeProvider.Operator"/>
        public IClassificationType Operator
        {
            get
            {
                if (this.operatorValue == null)
                {
                    string typeKey = "Operator";
                    this.operatorValue = this.registryValue.GetClassificationType(typeKey);
                    if (this.operatorValue == null)
                    {
                        this.operatorValue = new ClassificationType(typeKey, "Operator");
                        this.registryValue.Register(this.operatorValue, new HighlightingStyle());
                    }
                }
                return this.operatorValue;
            }
        }

        /// <see cref="IFdlClassificationTypeProvider.String"/>
        public IClassificationType String
        {
            get
            {
                if (this.stringValue == null)
                {
                    string typeKey = "String";
                    this.stringValue = this.registryValue.GetClassificationType(typeKey);
                    if (this.stringValue == null)
                    {
                        this.stringValue = new ClassificationType(typeKey, "String");
                        this.registryValue.Register(this.stringValue, new HighlightingStyle(new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromArgb(((System.Byte)(255)), ((System.Byte)(128)), ((System.Byte)(0)), ((System.Byte)(0)))), null, default(System.Nullable<System.Boolean>), default(System.Nullable<System.Boolean>)));
                    }
                }
                return this.stringValue;
            }
        }

        /// <see cref="IFdlClassificationTypeProvider.Registry"/>
        public IHighlightingStyleRegistry Registry
        {
            get
            {
                return this.registryValue;
            }
        }
        #endregion
        #region Methods

        /// <see cref="IFdlClassificationTypeProvider.RegisterAll"/>
        public IEnumerable<IClassificationType> RegisterAll()
        {
            return new IClassificationType[]
            {
                this.AtlasConstant,
                this.AtlasVariable,
                this.Comment,
                this.Delimiter,
                this.Identifier,
                this.Keyword,
                this.Number,
                this.Operator,
                this.String
            };
        }
        #endregion
    }
}
