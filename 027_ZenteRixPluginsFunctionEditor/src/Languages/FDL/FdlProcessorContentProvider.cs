/*
 * Builds the HTML shown in a parameter tooltip for a processor call: an optional processor image,
 * the word "processor" in blue, the escaped processor name, a list of positional parameter names,
 * and a green line giving the parameter count. When ParameterIndex is set and within range, that
 * parameter is shown in bold. The finished markup is passed to HtmlContentProvider, and the result
 * of its GetContent is returned.
 */
using System;
using System.Text;
using ActiproSoftware.Windows.Controls.SyntaxEditor.IntelliPrompt;
using ActiproSoftware.Windows.Controls.SyntaxEditor.IntelliPrompt.Implementation;
using ZenteRix.Plugins.GroupedBrowser.Interfaces;

namespace ZenteRix.Plugins.FunctionEditor.Languages.FDL
{
    internal sealed class FdlProcessorContentProvider : IParameterizedContentProvider
    {
        #region Private Fields

        // Private
        private readonly bool includeImage;
        private readonly IProcessorBrowserGroupItem processor;

        #endregion
        
        #region Constructors/Destructors

        /// <summary>
        /// Rejects a null processor up front, because GetContent reads its Name and ArgumentCount
        /// every time it runs.
        /// </summary>
        public FdlProcessorContentProvider(IProcessorBrowserGroupItem processor, bool includeImage)
        {
            if (processor == null)
                throw new ArgumentNullException(nameof(processor));

            this.processor = processor;
            this.includeImage = includeImage;
        }

        #endregion

        /// <summary>
        /// Gets the zero-based index of the processor parameter being represented.
        /// </summary>
        /// <value>The zero-based index of the processor parameter being represented.</value>
        public int? ParameterIndex { get; set; }

        #region Methods

        // Implementation of IContentProvider
        public object GetContent()
        {
            StringBuilder builder = new StringBuilder();

            if (this.includeImage)
            {
                builder.Append("<img src=\"resource:");
                builder.Append(HtmlContentProvider.Escape(CommonImage.Processor.ToString()));
                builder.Append("\" align=\"absbottom\" /> ");
            }

            builder.Append("<span style=\"color: blue;\">processor</span> ");
            builder.Append(HtmlContentProvider.Escape(this.processor.Name));
            builder.Append("(");
            for (int i = 0; i < this.processor.ArgumentCount; i++) {
                if (i > 0) {
                    builder.Append(", ");
                }
                
                // GetValueOrDefault gives 0 when no index is set, so the HasValue test stops
                // param1 from being bolded in that case. With ParameterIndex 1 and three
                // arguments, the output is "param1, <b>param2</b>, param3". An index outside the
                // range bolds nothing.
                if (i == ParameterIndex.GetValueOrDefault() && ParameterIndex.HasValue) {
                    builder.Append("<b>");
                }

                // Parameters are named by position starting at 1, not by any real parameter name.
                builder.Append("param" + (i+1));
                if (i == ParameterIndex.GetValueOrDefault() && ParameterIndex.HasValue) {
                    builder.Append("</b>");
                }
            }
            builder.Append(")");
                        
            // The plural "s" is left off only for a count of exactly 1, so 0 and 2 both read
            // "parameters".
            builder.AppendFormat("<br/><span style=\"color: green;\">This processor has {0} parameter{1}.</span>", 
                this.processor.ArgumentCount,
                this.processor.ArgumentCount == 1 ? string.Empty : "s");           

            return new HtmlContentProvider(builder.ToString()).GetContent();
        }

        #endregion
    }
}
