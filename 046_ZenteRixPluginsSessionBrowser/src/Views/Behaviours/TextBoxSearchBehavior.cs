/*
 * Adds search-on-Enter to a TextBox. On key up it swallows Up and Down. On Enter it pushes the
 * Text binding to its source, marks the key handled, and moves the caret to the end of a
 * PART_EditableTextBox child. It then awaits ReloadCurrentDataSources on the DataContext, if that
 * is an IDataSourceSessionSummariesViewModel.
 */
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using ZenteRix.Plugins.SessionBrowser.Interfaces;
using ZenteRix.Platform.Presentation.Wpf.Behaviors;
using Microsoft.Xaml.Behaviors;

namespace ZenteRix.Plugins.SessionBrowser.Views.Behaviours;

#nullable enable
[ExcludeFromCodeCoverage]
internal sealed class TextBoxSearchBehavior : Behavior<TextBox>
{
    #region Override Methods

    protected override void OnAttached()
    {
        base.OnAttached();
        AssociatedObject.PreviewKeyUp += HandleAssociatedObjectPreviewKeyUp;
    }

    protected override void OnDetaching()
    {
        base.OnDetaching();
        AssociatedObject.PreviewKeyUp -= HandleAssociatedObjectPreviewKeyUp;
    }

    #endregion Override Methods

    #region Event Handling

    private static void ForceBindingUpdate(object sender)
    {
        var textBox = (TextBox)sender;
        // This requires the Text property to have a binding; without one the expression is null
        // and UpdateSource throws.
        var bindingExpression = textBox.GetBindingExpression(TextBox.TextProperty)!;
        bindingExpression.UpdateSource();
    }

    /// <summary>
    /// The handler runs on key up, so Up and Down are marked handled only on release.
    /// </summary>
    private async void HandleAssociatedObjectPreviewKeyUp(object sender, KeyEventArgs e)
    {
        //swallow up and down arrow keys
        if (e.Key == Key.Up || e.Key == Key.Down)
        {
            e.Handled = (true);
            return;
        }

        if (e.Key != Key.Enter)
        {
            return;
        }

        // Pushing the text first means the view model already holds what was typed when the reload
        // below runs.
        ForceBindingUpdate(sender);
        e.Handled = true;
        ResetCursorPositionToEnd();

        var viewModel = AssociatedObject.DataContext as IDataSourceSessionSummariesViewModel;
        if (viewModel is not null)
        {
            await viewModel.ReloadCurrentDataSources();
        }
    }
    #endregion Event Handling

    #region Helpers

    private void ResetCursorPositionToEnd()
    {
        // This looks through the TextBox's children for one named PART_EditableTextBox. If none
        // exists, the caret is not moved.
        var element = AssociatedObject.FindChildren<TextBox>().FirstOrDefault(t => t.Name == "PART_EditableTextBox");

        // Empty text is skipped, so the selection is left untouched.
        if (element is not null && element.Text.Length > 0)
        {
            element.SelectionLength = 0;
            element.SelectionStart = element.Text.Length;
        }
    }

    #endregion Helpers
}
#nullable disable
