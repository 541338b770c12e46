/*
 * Starts a copy drag of the element's parameter set when the user presses the left mouse button on
 * the element and then moves the pointer out of it without holding either Ctrl key. The preview
 * button-down and button-up handlers only set and clear a pressed flag. The mouse-leave handler
 * reads that flag, wraps the model together with InstanceIdentifier, and hands it to WPF drag and
 * drop. OnAttached wires the handlers and OnDetaching removes them.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using ZenteRix.Api.Model;
using ZenteRix.Platform.Presentation.Wpf;
using ZenteRix.Platform.Presentation.Wpf.Behaviors;
using System.Diagnostics.CodeAnalysis;
using ZenteRix.Plugins.BitDisplay.ViewModels;

namespace ZenteRix.Plugins.BitDisplay.Behaviors
{
    [ExcludeFromCodeCoverage]
    public sealed class DisplayDragBehavior : FrameworkElementDragBehavior
    {
        /// <summary>
        /// Identifies the display that starts the drag; DisplayDropBehavior compares it with its
        /// own identifier to refuse drops back onto the same display.
        /// </summary>
        public static readonly DependencyProperty InstanceIdentifierProperty = DependencyProperty.Register("InstanceIdentifier",
            typeof(Guid), typeof(DisplayDragBehavior), new UIPropertyMetadata(Guid.Empty));

        /// <summary>
        /// True from a left-button press on the element until that button is released or the
        /// pointer leaves the element.
        /// </summary>
        private bool isMouseClicked;

        public Guid InstanceIdentifier
        {
            get
            {
                return (Guid)GetValue(InstanceIdentifierProperty);
            }

            set
            {
                SetValue(InstanceIdentifierProperty, value);
            }
        }

        protected override void OnAttached()
        {
            base.OnAttached();

            AssociatedObject.PreviewMouseLeftButtonDown += HandleAssociatedObjectPreviewMouseLeftButtonDown;
            AssociatedObject.PreviewMouseLeftButtonUp += HandleAssociatedObjectPreviewMouseLeftButtonUp;
            AssociatedObject.MouseLeave += HandleAssociatedObjectMouseLeave;
        }
        protected override void OnDetaching()
        {
            base.OnDetaching();
            AssociatedObject.PreviewMouseLeftButtonDown -= HandleAssociatedObjectPreviewMouseLeftButtonDown;
            AssociatedObject.PreviewMouseLeftButtonUp -= HandleAssociatedObjectPreviewMouseLeftButtonUp;
            AssociatedObject.MouseLeave -= HandleAssociatedObjectMouseLeave;
        }
        private void HandleAssociatedObjectMouseLeave(object sender, MouseEventArgs e)
        {
            // Holding either Ctrl key suppresses the drag, but the flag below is still cleared.
            if (isMouseClicked && (!Keyboard.IsKeyDown(Key.LeftCtrl) && !Keyboard.IsKeyDown(Key.RightCtrl)))
            {
                var parameterViewModel = AssociatedObject.DataContext as ParameterSetViewModel;
                // This early return skips the reset below, so the flag stays set until the button
                // is released.
                if (parameterViewModel is null)
                {
                    return;
                }

                var parameterModels = new List<ParameterSetModel>
                {
                    parameterViewModel.Model.Model.Clone()
                };
                // A one-item list carries this display's identifier so the drop side can tell
                // where the drag came from.
                var data = new DraggedParameters(InstanceIdentifier, parameterModels);
                var dataObject = new DataObject();
                dataObject.SetData(data);
                // DoDragDrop blocks until the drag ends, so the flag is reset only after the drop
                // completes or is cancelled.
                DragDrop.DoDragDrop(AssociatedObject, dataObject, DragDropEffects.Copy);
            }
            isMouseClicked = false;
        }
        private void HandleAssociatedObjectPreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            isMouseClicked = true;
        }
        private void HandleAssociatedObjectPreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            isMouseClicked = false;
        }
    }
}
