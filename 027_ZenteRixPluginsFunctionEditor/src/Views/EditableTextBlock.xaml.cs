/*
 * An inline-editable label: Text is shown through TextFormat, and while in edit mode a TextBox
 * edits it, committing on Enter or lost focus and reverting on Escape. Entering edit mode
 * snapshots Text, and leaving it explicitly pushes Text to any binding source. IsEditable gates
 * edit mode: while it is false, the control reports not being in edit mode.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;

namespace ZenteRix.Plugins.FunctionEditor.Views
{
    public partial class EditableTextBlock : UserControl
    {
        public static readonly DependencyProperty TextProperty = DependencyProperty.Register("Text", typeof(string), typeof(EditableTextBlock), new PropertyMetadata(""));
        public static readonly DependencyProperty IsEditableProperty = DependencyProperty.Register("IsEditable", typeof(bool), typeof(EditableTextBlock), new PropertyMetadata(true));
        public static readonly DependencyProperty IsInEditModeProperty = DependencyProperty.Register("IsInEditMode", typeof(bool), typeof(EditableTextBlock), new PropertyMetadata(false));
        public static readonly DependencyProperty TextFormatProperty = DependencyProperty.Register("TextFormat", typeof(string), typeof(EditableTextBlock), new PropertyMetadata(("{0}")));
        /// <summary>
        /// Text captured when edit mode is entered; Escape writes it back into Text.
        /// </summary>
        private string previousText;

        public EditableTextBlock()
        {
            this.InitializeComponent();
        }

        public string Text
        {
            get { return (string)this.GetValue(EditableTextBlock.TextProperty); }
            set { this.SetValue(EditableTextBlock.TextProperty, value); }
        }

        public bool IsEditable
        {
            get { return (bool)this.GetValue(EditableTextBlock.IsEditableProperty); }
            set { this.SetValue(EditableTextBlock.IsEditableProperty, value); }
        }

        public bool IsInEditMode
        {
            // Reports false whenever IsEditable is false, even if the stored value is true.
            get { return this.IsEditable && (bool)this.GetValue(EditableTextBlock.IsInEditModeProperty); }
            set
            {
                if (this.IsEditable)
                {
                    if (value)
                    {
                        // The snapshot is taken only when entering edit mode, so Escape restores
                        // the text from before editing began.
                        this.previousText = this.Text;
                    }
                    this.SetValue(EditableTextBlock.IsInEditModeProperty, value);
                }

                // Runs even when IsEditable is false, so clearing edit mode always pushes the
                // current Text to a binding source if one exists.
                if (!value)
                {
                    // The value has been changed from true to false, so set the source
                    // of the Text binding (if applicable).
                    BindingExpression binding = this.GetBindingExpression(TextProperty);
                    if (binding != null)
                    {
                        binding.UpdateSource();
                    }
                }
            }
        }

        public string TextFormat
        {
            get { return (string)this.GetValue(EditableTextBlock.TextFormatProperty); }
            set
            {
                // An empty format would make FormattedText always empty, so it falls back to
                // "{0}". This applies only when the value is set through this property.
                if (value == "")
                {
                    value = "{0}";
                }
                this.SetValue(EditableTextBlock.TextFormatProperty, value);
            }
        }

        public string FormattedText
        {
            // For example, TextFormat "Name: {0}" with Text "sum" yields "Name: sum".
            get { return string.Format(TextFormat, Text); }
        }
        private void TextBox_Loaded(object sender, RoutedEventArgs e)
        {
            TextBox textBox = sender as TextBox;
            if (textBox != null)
            {
                // Focusing and selecting all lets the first keystroke replace the whole text.
                textBox.Focus();
                textBox.SelectAll();
            }
        }
        private void TextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            this.IsInEditMode = false;
        }
        private void TextBox_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                this.IsInEditMode = false;
                // Marked handled so the key goes no further up the element tree.
                e.Handled = true;
            }
            else if (e.Key == Key.Escape)
            {
                // Escape cancels: edit mode ends, then Text reverts to the snapshot taken on
                // entry.
                this.IsInEditMode = false;
                this.Text = this.previousText;
                e.Handled = true;
            }
        }
    }
}
